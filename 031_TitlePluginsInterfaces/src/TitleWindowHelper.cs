/*
 * Uses reflection over a title window's non-public instance fields to find StoryboardDescBase
 * descriptors, and either checks that their named storyboards exist or loads them into the
 * descriptors. It also sums up check results into a PluginState, walks visual trees depth-first,
 * and decides how a XAML parameter value is stored. TitleWindowBase uses these during XAML
 * checking and loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TitlePluginsInterfaces
{
	public static class TitleWindowHelper
	{
		public static void CheckStoryboards(UserControl ctrl, object titleWnd, List<AbsentElementDesc> absentElements)
		{
			// Adds one presence entry per descriptor field, using the descriptor's own Critical
			// flag.
			foreach (FieldInfo fieldInfo in from f in titleWnd.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
			where typeof(StoryboardDescBase).IsAssignableFrom(f.FieldType)
			select f)
			{
				StoryboardDescBase storyboardDescBase = (StoryboardDescBase)fieldInfo.GetValue(titleWnd);
				TitleWindowHelper.CheckStoryboardInternal(ctrl, storyboardDescBase.Name, absentElements, storyboardDescBase.Critical);
			}
		}

		/// <summary>
		/// Clears sbDescs, then fills it with the descriptor objects themselves. Sb and SbDuration
		/// are written into the same instances the window holds, so its fields see the loaded
		/// storyboards. A critical descriptor throws if its storyboard or duration is missing,
		/// while a non-critical one may end up with a null Sb and zero duration.
		/// </summary>
		public static void LoadStoryboards(UserControl ctrl, object titleWnd, List<object> sbDescs)
		{
			sbDescs.Clear();
			foreach (FieldInfo fieldInfo in from f in titleWnd.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
			where typeof(StoryboardDescBase).IsAssignableFrom(f.FieldType)
			select f)
			{
				StoryboardDescBase storyboardDescBase = (StoryboardDescBase)fieldInfo.GetValue(titleWnd);
				Storyboard storyboard;
				TimeSpan sbDuration;
				if (storyboardDescBase.Critical)
				{
					TitleWindowHelper.LoadStoryboardInternal(ctrl, storyboardDescBase.Name, out storyboard, out sbDuration);
				}
				else
				{
					TitleWindowHelper.TryLoadStoryboardInternal(ctrl, storyboardDescBase.Name, out storyboard, out sbDuration);
				}
				storyboardDescBase.Sb = storyboard;
				storyboardDescBase.SbDuration = sbDuration;
				sbDescs.Add(storyboardDescBase);
			}
		}

		public static void TryLoadStoryboardInternal(UserControl ctrl, string sbName, out Storyboard sb, out TimeSpan sbDuration)
		{
			// The duration stays zero when the resource is absent or its Duration is not a fixed
			// time span.
			sbDuration = TimeSpan.Zero;
			sb = (ctrl.TryFindResource(sbName) as Storyboard);
			if (null != sb && sb.Duration.HasTimeSpan)
			{
				sbDuration = sb.Duration.TimeSpan;
			}
		}

		public static void LoadStoryboardInternal(UserControl ctrl, string sbName, out Storyboard sb, out TimeSpan sbDuration)
		{
			sb = (ctrl.TryFindResource(sbName) as Storyboard);
			if (null == sb)
			{
				throw new NotSupportedException(string.Format("There is no <Storyboard x:Name='{0}' /> resource.", sbName));
			}
			if (!sb.Duration.HasTimeSpan)
			{
				throw new NotSupportedException(string.Format("There is no 'Duration' attribute in <Storyboard x:Name='{0}' />.", sbName));
			}
			sbDuration = sb.Duration.TimeSpan;
		}

		public static void CheckStoryboardInternal(UserControl ctrl, string sbName, List<AbsentElementDesc> absentElements, bool bCritical)
		{
			Storyboard storyboard = ctrl.TryFindResource(sbName) as Storyboard;
			absentElements.Add(new AbsentElementDesc(string.Format("<Storyboard x:Name='{0}' />", sbName), null != storyboard, bCritical));
			// A Duration entry is added only when the storyboard exists, and it is always
			// critical.
			if (null != storyboard)
			{
				absentElements.Add(new AbsentElementDesc(string.Format("Duration in <Storyboard x:Name='{0}' />", sbName), storyboard.Duration.HasTimeSpan, true));
			}
		}

		/// <summary>
		/// Returns Error at the first absent critical entry. Otherwise it returns Warning if any
		/// entry is absent, or Ok when none is; an empty list gives Ok.
		/// </summary>
		public static void GetPluginState(List<AbsentElementDesc> absentElements, out PluginState state)
		{
			state = PluginState.Ok;
			foreach (AbsentElementDesc absentElementDesc in absentElements)
			{
				if (absentElementDesc.Critical && !absentElementDesc.Present)
				{
					state = PluginState.Error;
					break;
				}
				if (!absentElementDesc.Present)
				{
					state = PluginState.Warning;
				}
			}
		}

		/// <summary>
		/// Depth-first, parent before children. The action also receives null for children that are
		/// not T, so callers must check for null.
		/// </summary>
		public static void EnumAllChildElementsOfType<T>(DependencyObject obj, Action<T> action) where T : class
		{
			if (obj == null)
			{
				return;
			}
			int childrenCount = VisualTreeHelper.GetChildrenCount(obj);
			for (int i = 0; i < childrenCount; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(obj, i);
				if (null != child)
				{
					action(child as T);
					TitleWindowHelper.EnumAllChildElementsOfType<T>(child, action);
				}
			}
		}

		/// <summary>
		/// The first value stored for a name wins. Names found as images or image brushes store the
		/// path resolved by pathMgr.GetFullPath, while text and color names store the raw value.
		/// Names the container does not know are dropped.
		/// </summary>
		public static void AddXamlParam(IPathManager pathMgr, IUIElementsContainer uiElementsContainer, Dictionary<string, string> xamlParams, string xamlParamName, string xamlParamValue)
		{
			if (pathMgr == null)
			{
				throw new ArgumentNullException("pathMgr");
			}
			if (uiElementsContainer == null)
			{
				throw new ArgumentNullException("uiElementsContainer");
			}
			if (xamlParams == null)
			{
				throw new ArgumentNullException("xamlParams");
			}
			if (xamlParams.ContainsKey(xamlParamName))
			{
				return;
			}
			if (uiElementsContainer.ContainsImage(xamlParamName) || uiElementsContainer.ContainsImageBrush(xamlParamName))
			{
				xamlParams.Add(xamlParamName, pathMgr.GetFullPath(xamlParamValue));
				return;
			}
			if (uiElementsContainer.ContainsTextBlock(xamlParamName))
			{
				xamlParams.Add(xamlParamName, xamlParamValue);
				return;
			}
			if (uiElementsContainer.ContainsColor(xamlParamName))
			{
				xamlParams.Add(xamlParamName, xamlParamValue);
			}
		}
	}
}
