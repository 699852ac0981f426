/*
 * Wraps a page's title object and keeps a list of PageTitleElement children, each holding a region
 * for Preview and one for the other view mode. It is built either from a template title object or
 * from XML, and either way ends with one object-level Task or a list of elements. Save writes the
 * object-level task when HasComplexTask is true and otherwise lets each element save itself. After
 * the base UpdateTitleObject succeeds, UpdateElements rebuilds the element list to match that
 * mode's regions by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Collections;

using SLTMTitleCommon;
using SLTMTitleRunTime;

namespace LordeVan
{
	internal class PageTitleObject : TitleObjectWrapper
	{
		private System.Collections.Generic.List<PageTitleElement> _titleElements = new System.Collections.Generic.List<PageTitleElement>();

		/// <summary>
		/// The base gets two slots: the template's Preview object and null for the second mode.
		/// </summary>
		public PageTitleObject(TitlesPage titlePage, TemplateTitleObject titleObject) : base(titlePage.StartEvent, new TitleObject[] { titleObject[ViewMode.Preview], null })
		{
			TitlesPage = titlePage;

			IsEndless = titleObject.IsEndless;
			if (titleObject.DataSource != null)
			{
				if (titleObject.DataSource.SelectedRow != null)
				{
					// A SourceColumn of -1 or past the row's end leaves Task unset.
					if (titleObject.SourceColumn >= 0 && titleObject.SourceColumn < titleObject.DataSource.SelectedRow.Length)
					{
						_Task = titleObject.DataSource.SelectedRow[titleObject.SourceColumn];
						// A task taken from a directory data source is a file path, which Save
						// writes relative to the base directory.
						IsTaskFile = titleObject.DataSource is DirectoryDataSource;
					}
				}
			}
			else
			{
				foreach (TemplateTitleElement e in titleObject.TitleElements)
				{
					// Cleared for each element added; with no elements it stays as the base set
					// it.
					HasComplexTask = false;
					_titleElements.Add(new PageTitleElement(this, new TitleRegionRunTime[] { e[ViewMode.Preview], null },
						e.Task, e.DataSource != null && e.DataSource is DirectoryDataSource));
				}
			}
		}
		public PageTitleObject(TitlesPage titlesPage, XmlNode xmlObject, string baseDirectory) : base(titlesPage.StartEvent, 2, xmlObject)
		{
			TitlesPage = titlesPage;

			XmlAttribute taskAttr = XmlHelper.GetAttributeByName(xmlObject, "Task");
			if (taskAttr != null)
			{
				_Task = taskAttr.Value;
				XmlAttribute taskFile = XmlHelper.GetAttributeByName(xmlObject, "IsTaskFile");
				IsTaskFile = taskFile != null && taskFile.Value == "1";
				if (IsTaskFile)
				{
					// The XML holds the path relative to the file; it is resolved against
					// baseDirectory here and made relative again in Save.
					_Task = System.IO.Path.Combine(baseDirectory, _Task);
				}
			}
			else
			{
				foreach (XmlNode xmlElement in xmlObject.ChildNodes)
				{
					// Only element nodes named TitleElement, matched case-insensitively, become
					// elements; text and comment nodes are skipped.
					if (xmlElement.NodeType == XmlNodeType.Element && String.Compare(xmlElement.Name, "TitleElement", true) == 0)
					{
						HasComplexTask = false;
						_titleElements.Add(new PageTitleElement(this, xmlElement, baseDirectory));
					}
				}
			}
		}

		public System.Collections.Generic.List<PageTitleElement> TitleElements
		{
			get { return _titleElements; }
		}
		public TitlesPage TitlesPage { get; private set; }

		public override bool IsTaskSet
		{
			get { return Task != null; }
		}
		public bool IsTaskFile { get; private set; }
		public override XmlNode Save(XmlNode xmlParent, string baseDirectory)
		{
			XmlNode result = base.Save(xmlParent, baseDirectory);
			if (HasComplexTask)
			{
				// When HasComplexTask is true but no task is set, only the base output is written.
				if (Task != null)
				{
					if (IsTaskFile)
					{
						string ret = Utils.GetRelativePath(Task, baseDirectory);
						XmlHelper.AppendAttribute(result, "Task", ret);
						XmlHelper.AppendAttribute(result, "IsTaskFile", "1");
					}
					else
					{
						XmlHelper.AppendAttribute(result, "Task", Task);
						XmlHelper.AppendAttribute(result, "IsTaskFile", "0");
					}
				}
			}
			else
			{
				foreach (PageTitleElement e in _titleElements)
				{
					e.Save(result, baseDirectory);
				}
			}
			return result;
		}
		public override IEnumerator GetElementsEnumerator()
		{
			return _titleElements.GetEnumerator();
		}

		public override bool UpdateTitleObject(TitleProjectMgr titleProjectMgr, ViewMode mode)
		{
			if (base.UpdateTitleObject(titleProjectMgr, mode))
			{
				UpdateElements(mode);
				return true;
			}
			return false;
		}
		private void UpdateElements(ViewMode mode)
		{
			TitleRegionsCollection.ITitleRegionsCollectionEnumerator enumerator = ((TitleRegionsCollection)this[mode]).GetEnumerator();
			enumerator.Reset();
			// Old list kept so an element whose name still exists is reused. For example, old A,B
			// and regions B,C give B (reused) then C (new), and A is dropped; the order follows
			// the regions.
			List<PageTitleElement> elements = _titleElements;
			_titleElements = new List<PageTitleElement>();
			while (enumerator.MoveNext())
			{
				bool found = false;
				foreach (PageTitleElement element in elements)
				{
					if (element.Name == enumerator.Current.Name)
					{
						element[mode] = enumerator.Current as TitleRegionRunTime;
						// The inner loop breaks right after Remove, so enumeration does not
						// continue over the changed list.
						elements.Remove(element);
						_titleElements.Add(element);
						found = true;
						break;
					}
				}
				if (!found)
				{
					// A new element gets the region in this mode's slot (index 0 for Preview, 1
					// otherwise) and takes the object's Task and IsTaskFile.
					if (mode == ViewMode.Preview)
					{
						_titleElements.Add(new PageTitleElement(this, new TitleRegionRunTime[] { enumerator.Current as TitleRegionRunTime, null }, Task, IsTaskFile));
					}
					else
					{
						_titleElements.Add(new PageTitleElement(this, new TitleRegionRunTime[] { null, enumerator.Current as TitleRegionRunTime }, Task, IsTaskFile));
					}
				}
			}
		}
	}
}
