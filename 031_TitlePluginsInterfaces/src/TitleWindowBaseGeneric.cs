/*
 * Loads a XAML UserControl that must contain a canvas named mainCanvas, indexes its named
 * TextBlocks and Images and its ImageBrush and SolidColorBrush resources, and lets callers change
 * text, image files and colors by name. Calls made off the UI thread are queued to the control's
 * dispatcher. Until LoadXaml succeeds, every public setter does nothing. SetSbTypesCounts must run
 * before SetAnimationFrames, which swaps, starts, pauses and steps storyboards frame by frame for
 * each slot. Text and image changes can also switch regex-selected value storyboards, update
 * dependent text blocks and spread to elements named with a "_COPY" suffix, while subclasses
 * supply storyboards and hooks through the abstract members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using TitlePluginsInterfaces.Interfaces;

namespace TitlePluginsInterfaces
{
	/// <summary>
	/// S is a value-type key for storyboard kinds. Descriptors in _sbs and slots in _sbStates are
	/// matched by this key plus an optional Tag.
	/// </summary>
	public abstract class TitleWindowBase<S> : IUIElementsContainer, IDependencyPairUser
		where S : struct
	{
		public void SetLogger(ILogger logger)
		{
			this._logger = logger;
		}

		public void SetSbTypesCounts(uint sbTypesCount)
		{
			// Replaces the slot array with sbTypesCount null slots. The old slots are dropped
			// without their storyboards being stopped.
			this._sbStates = new StoryboardState<S>[sbTypesCount];
		}

		public TimeSpan GetStoryboardDuration(S sbType)
		{
			TimeSpan? result;
			// Matches on SbType alone and ignores tags, so the first descriptor of that type wins.
			// Returns a zero TimeSpan when nothing is loaded (_sbs is null) or nothing matches.
			if (null == (result = this._sbs?.Find((StoryboardDesc<S> s) => s.SbType.Equals(sbType))?.SbDuration)) return default(TimeSpan);
			return result.GetValueOrDefault();
		}

		public TimeSpan GetStoryboardDuration(S sbType, object tag)
		{
			// Tag-aware lookup through EqualsTo. It also gives zero when no XAML is loaded.
			StoryboardDesc<S> storyboardDesc = this._sbs?.Find((StoryboardDesc<S> s) => s.EqualsTo(sbType, tag));
			if (null == storyboardDesc)
			{
				return TimeSpan.Zero;
			}
			return storyboardDesc.SbDuration;
		}

		public void SetAnimationFrames(StoryboardState<S>[] sbStates)
		{
			this.CheckOperationValidity();
			if (null == sbStates)
			{
				throw new ArgumentNullException("sbStates");
			}
			// Slots map one-to-one to the array from SetSbTypesCounts, so a different length is
			// rejected before any slot changes.
			if (sbStates.Length != this._sbStates.Length)
			{
				throw new InvalidOperationException("Storyboard's arrays must have identical length");
			}
			for (int i = 0; i < this._sbStates.Length; i++)
			{
				this.SetAnimationFrame(i, sbStates[i]);
			}
			// The subclass hook runs only after every slot has been reconciled, so it sees the
			// final storyboard state.
			this.SetAnimationFramesInternal(sbStates);
		}

		/// <summary>
		/// Brings one slot to the requested state. A different type or tag first finishes and stops
		/// the old storyboard, then looks up the new one by type and tag and starts it paused. The
		/// slot is then stepped up to the requested frame.
		/// </summary>
		private void SetAnimationFrame(int index, StoryboardState<S> sbState)
		{
			// OnSbTypeChanged fires only when a previous state exists and is being cleared or
			// replaced by a different type or tag. It must run before the slot is overwritten,
			// because it reads the old Sb, CurrFrame and tag.
			if (this._sbStates[index] != null && (sbState == null || !this._sbStates[index].EqualsTo(sbState.SbType, sbState.Tag)))
			{
				this.OnSbTypeChanged(index);
			}
			if (null == sbState)
			{
				this._sbStates[index] = null;
				return;
			}
			if (this._sbStates[index] == null || !this._sbStates[index].EqualsTo(sbState.SbType, sbState.Tag))
			{
				// Reuses the existing slot object when there is one. Only SbType, Behavior, Tag
				// and Sb are copied here; CurrFrame is set below in both paths.
				this._sbStates[index] = (this._sbStates[index] ?? new StoryboardState<S>());
				this._sbStates[index].SbType = sbState.SbType;
				this._sbStates[index].Behavior = sbState.Behavior;
				this._sbStates[index].Tag = sbState.Tag;
				StoryboardDesc<S> storyboardDesc = this._sbs?.Find((StoryboardDesc<S> s) => s.EqualsTo(sbState.SbType, sbState.Tag));
				// Sb stays null when no descriptor matches or the matching descriptor holds no
				// storyboard. The later calls use ?. so such slots are skipped.
				this._sbStates[index].Sb = ((storyboardDesc != null) ? storyboardDesc.Sb : null);
				Storyboard sb = this._sbStates[index].Sb;
				if (sb != null)
				{
					// Begin with isControllable true is what allows the later Pause, Seek and Stop
					// calls against mainCanvas. The immediate Pause means the storyboard only
					// moves through explicit seeks.
					sb.Begin(this.mainCanvas, this._sbStates[index].Behavior, true);
				}
				this._sbStates[index].Sb?.Pause(this.mainCanvas);
			}
			this._sbStates[index].CurrFrame = sbState.CurrFrame;
			// Seeks through every frame from 0 to CurrFrame inclusive, in steps of
			// Constants.s_frameDuration milliseconds. For example, CurrFrame 3 seeks to 0, 1, 2
			// and 3 frame durations. This runs even when the type is unchanged, and a negative
			// CurrFrame skips the loop.
			for (int i = 0; i <= this._sbStates[index].CurrFrame; i++)
			{
				this._sbStates[index].Sb?.SeekAlignedToLastTick(this.mainCanvas, new TimeSpan(0, 0, 0, 0, i * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
			}
			this.SetAnimationFrameInternal(index, sbState);
		}

		protected abstract void SetAnimationFramesInternal(StoryboardState<S>[] sbStates);

		protected abstract void SetAnimationFrameInternal(int index, StoryboardState<S> sbState);

		private void OnSbTypeChanged(int index)
		{
			if (null != this._sbStates[index].Sb)
			{
				// The milliseconds are truncated to int before the integer division. For example,
				// a 1000 ms storyboard with a 40 ms frame duration gives lastFrame 25.
				int lastFrame = (int)this.GetStoryboardDuration(this._sbStates[index].SbType, this._sbStates[index].Tag).TotalMilliseconds / Constants.s_frameDuration;
				// Steps from the slot's current frame through the last frame, so the outgoing
				// storyboard reaches its end state frame by frame before it is stopped.
				for (int i = this._sbStates[index].CurrFrame; i <= lastFrame; i++)
				{
					this._sbStates[index].Sb.SeekAlignedToLastTick(this.mainCanvas, new TimeSpan(0, 0, 0, 0, i * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
				}
				this._sbStates[index].Sb.Stop();
			}
			this.OnSbTypeChangedInternal(index);
		}

		protected abstract void OnSbTypeChangedInternal(int index);

		private void CheckOperationValidity()
		{
			if (null == this._sbStates)
			{
				throw new InvalidOperationException("SetSbTypesCounts must be called first.");
			}
		}

		/// <summary>
		/// Dependencies are keyed by the main text block's name. A later pair with the same Main is
		/// ignored, so the first registration wins.
		/// </summary>
		public void AddTxtBlockDependencyPair(TextBlockDependencyPair dependencyPair)
		{
			if (dependencyPair == null)
			{
				throw new ArgumentNullException("dependencyPair");
			}
			if (string.IsNullOrEmpty(dependencyPair.Dependent))
			{
				throw new ArgumentException("dependencyPair.Dependant");
			}
			if (string.IsNullOrEmpty(dependencyPair.Main))
			{
				throw new ArgumentException("dependencyPair.Main");
			}
			// The lock covers adding and clearing on this dictionary.
			lock (this._txtBlocksDependencies)
			{
				if (!this._txtBlocksDependencies.ContainsKey(dependencyPair.Main))
				{
					this._txtBlocksDependencies.Add(dependencyPair.Main, dependencyPair);
				}
			}
		}

		public void ClearTxtBlockDependencies()
		{
			lock (this._txtBlocksDependencies)
			{
				this._txtBlocksDependencies.Clear();
			}
		}

		/// <summary>
		/// Each key is tried as a text block, an image, an image brush and a color in turn. Kinds
		/// that have no element with that name ignore it, so one key can update several kinds at
		/// once.
		/// </summary>
		public void SetSeveralParams(Dictionary<string, string> parameters)
		{
			if (null == this._titleWndCtrl)
			{
				return;
			}
			if (!this._titleWndCtrl.Dispatcher.CheckAccess())
			{
				// BeginInvoke queues the call and returns at once, so the changes happen later on
				// the UI thread, in the same order as other queued calls.
				this._titleWndCtrl.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.SetSeveralParams(parameters);
				}), new object[0]);
				return;
			}
			foreach (KeyValuePair<string, string> keyValuePair in parameters)
			{
				this.SetTextBlockTextInternal(keyValuePair.Key, keyValuePair.Value);
				this.SetImageInternal(keyValuePair.Key, keyValuePair.Value);
				this.SetImageBrushInternal(keyValuePair.Key, keyValuePair.Value);
				this.SetColorBrushInternal(keyValuePair.Key, keyValuePair.Value);
			}
		}

		public void SetSeveralTextBlocksText(Dictionary<string, string> textBlocks)
		{
			if (null == this._titleWndCtrl)
			{
				return;
			}
			if (!this._titleWndCtrl.Dispatcher.CheckAccess())
			{
				this._titleWndCtrl.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.SetSeveralTextBlocksText(textBlocks);
				}), new object[0]);
				return;
			}
			foreach (KeyValuePair<string, string> keyValuePair in textBlocks)
			{
				this.SetTextBlockTextInternal(keyValuePair.Key, keyValuePair.Value);
			}
		}

		public void SetTextBlockText(string name, string value)
		{
			// Empty or unknown names are dropped before any dispatching. The check reads
			// _textBlocks on the calling thread.
			if (null == this._titleWndCtrl || string.IsNullOrEmpty(name) || !this._textBlocks.ContainsKey(name))
			{
				return;
			}
			if (!this._titleWndCtrl.Dispatcher.CheckAccess())
			{
				this._titleWndCtrl.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.SetTextBlockTextInternal(name, value);
				}), new object[0]);
				return;
			}
			this.SetTextBlockTextInternal(name, value);
		}

		/// <summary>
		/// Does nothing when the value equals the current text. The dependent text and the value
		/// storyboard are resolved against the old text before the new text is assigned.
		/// </summary>
		private void SetTextBlockTextInternal(string name, string value)
		{
			TextBlock textBlock;
			if (this._textBlocks.TryGetValue(name, out textBlock) && null != textBlock && value != textBlock.Text)
			{
				this.ResolveTextBlockDependency(textBlock, value);
				this.ProcessRegexStoryboard(textBlock.Name, textBlock.Text, value);
				textBlock.Text = value;
				// Spreads the same value to a twin element, so "Title" also updates "Title_COPY",
				// then "Title_COPY_COPY". The chain stops at the first name that does not exist or
				// already holds the value.
				this.SetTextBlockTextInternal(name + "_COPY", value);
			}
		}

		/// <summary>
		/// Looks for a dependency pair keyed by the changed block's name. The first pattern in
		/// Dependencies that matches the whole new value picks the dependent's text; if none
		/// matches, DefaultValue is used. A dependent that is itself a main block recurses further.
		/// </summary>
		private void ResolveTextBlockDependency(TextBlock mainTxtBlock, string value)
		{
			TextBlockDependencyPair textBlockDependencyPair;
			if (!this._txtBlocksDependencies.TryGetValue(mainTxtBlock.Name, out textBlockDependencyPair) || null == textBlockDependencyPair)
			{
				return;
			}
			TextBlock textBlock;
			if (!this._textBlocks.TryGetValue(textBlockDependencyPair.Dependent, out textBlock))
			{
				return;
			}
			foreach (KeyValuePair<string, string> keyValuePair in textBlockDependencyPair.Dependencies)
			{
				Match match = new Regex(keyValuePair.Key).Match(value);
				// Requires a whole-value match. For example, pattern \d+ against "12a" matches
				// only "12", so it is rejected.
				if (match.Success && match.ToString() == value)
				{
					this.SetTextBlockTextInternal(textBlockDependencyPair.Dependent, keyValuePair.Value);
					return;
				}
			}
			this.SetTextBlockTextInternal(textBlockDependencyPair.Dependent, textBlockDependencyPair.DefaultValue);
		}

		/// <summary>
		/// Switches value storyboards only when the old and new values map to different
		/// storyboards. The outgoing one is stopped. The incoming one is started, paused and jumped
		/// to its end, so it shows its final state without playing.
		/// </summary>
		private void ProcessRegexStoryboard(string name, string old_value, string new_value)
		{
			Storyboard old_sb = this.GetRegexStoryboardForValue(name, old_value);
			Storyboard new_sb = this.GetRegexStoryboardForValue(name, new_value);
			if (null != old_sb && old_sb != new_sb)
			{
				old_sb.Stop(this.mainCanvas);
			}
			if (null != new_sb && old_sb != new_sb)
			{
				new_sb.Begin(this.mainCanvas, HandoffBehavior.Compose, true);
				new_sb.Pause(this.mainCanvas);
				new_sb.SeekAlignedToLastTick(this.mainCanvas, new_sb.Duration.TimeSpan, TimeSeekOrigin.BeginTime);
			}
		}

		/// <summary>
		/// Returns null for elements with no value storyboards. Otherwise patterns are tried in
		/// dictionary order, skipping the Default key case-insensitively, and the first whole-value
		/// match wins. If nothing matches, the Default entry is returned.
		/// </summary>
		private Storyboard GetRegexStoryboardForValue(string name, string value)
		{
			Dictionary<string, Storyboard> sbRegex;
			if (this._textBlocksValueStoryboards.TryGetValue(name, out sbRegex) && null != sbRegex)
			{
				using (Dictionary<string, Storyboard>.KeyCollection.Enumerator enumerator = sbRegex.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string pattern = enumerator.Current;
						if (string.Compare(pattern, TitleWindowBase<S>.s_defaultRegexSbName, true) != 0)
						{
							Regex regex = new Regex(pattern);
							Match match = regex.Match(value);
							if (match.Success && match.ToString() == value)
							{
								Storyboard sb;
								sbRegex.TryGetValue(pattern, out sb);
								return sb;
							}
						}
					}
				}
				Storyboard defaultSb;
				sbRegex.TryGetValue(TitleWindowBase<S>.s_defaultRegexSbName, out defaultSb);
				return defaultSb;
			}
			return null;
		}

		public void SetSeveralImageBrushes(Dictionary<string, string> brushes)
		{
			// A null dictionary is ignored here, as it is in SetSeveralImages.
			if (null == this._titleWndCtrl || null == brushes)
			{
				return;
			}
			if (!this._titleWndCtrl.Dispatcher.CheckAccess())
			{
				this._titleWndCtrl.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.SetSeveralImageBrushes(brushes);
				}), new object[0]);
				return;
			}
			foreach (KeyValuePair<string, string> keyValuePair in brushes)
			{
				this.SetImageBrushInternal(keyValuePair.Key, keyValuePair.Value);
			}
		}

		public void SetImageBrush(string key, string fileName)
		{
			if (null == this._titleWndCtrl || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(fileName) || !this._imageBrushes.ContainsKey(key))
			{
				return;
			}
			if (!this._titleWndCtrl.Dispatcher.CheckAccess())
			{
				this._titleWndCtrl.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.SetImageBrushInternal(key, fileName);
				}), new object[0]);
				return;
			}
			this.SetImageBrushInternal(key, fileName);
		}

		/// <summary>
		/// fileName must form an absolute Uri; a relative path makes the Uri constructor throw. Any
		/// exception is caught and logged only when a logger is set, otherwise it is dropped.
		/// </summary>
		private void SetImageBrushInternal(string key, string fileName)
		{
			try
			{
				ImageBrush imageBrush;
				if (this._imageBrushes.TryGetValue(key, out imageBrush) && null != imageBrush)
				{
					BitmapImage imageSource = new BitmapImage();
					imageSource.BeginInit();
					imageSource.UriSource = new Uri(fileName);
					imageSource.EndInit();
					imageBrush.ImageSource = imageSource;
				}
			}
			catch (Exception ex)
			{
				if (this._logger != null)
				{
					this._logger.LogText(string.Concat(new string[]
					{
						"Plugin: ",
						base.GetType().Name,
						". Unable to load image brush. Name: ",
						key,
						". FileName: ",
						fileName,
						". Exception: ",
						ex.Message
					}));
				}
			}
		}

		private void SetColorBrushInternal(string key, string value)
		{
			try
			{
				SolidColorBrush solidColorBrush;
				if (this._colorBrushes.TryGetValue(key, out solidColorBrush) && null != solidColorBrush)
				{
					// ColorConverter accepts named colors such as "Red" or hex forms such as
					// "#FF0000". An unparsable value goes to the catch block and the brush keeps
					// its old color.
					solidColorBrush.Color = (Color)ColorConverter.ConvertFromString(value);
				}
			}
			catch (Exception ex)
			{
				if (this._logger != null)
				{
					this._logger.LogText(string.Concat(new string[]
					{
						"Plugin: ",
						base.GetType().Name,
						". Unable to set color. Name: ",
						key,
						". Color: ",
						value,
						". Exception: ",
						ex.Message
					}));
				}
			}
		}

		public void SetSeveralImages(Dictionary<string, string> images)
		{
			if (null == this._titleWndCtrl || null == images)
			{
				return;
			}
			if (!this._titleWndCtrl.Dispatcher.CheckAccess())
			{
				this._titleWndCtrl.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.SetSeveralImages(images);
				}), new object[0]);
				return;
			}
			foreach (KeyValuePair<string, string> keyValuePair in images)
			{
				this.SetImageInternal(keyValuePair.Key, keyValuePair.Value);
			}
		}

		public void SetImage(string key, string fileName)
		{
			if (null == this._titleWndCtrl || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(fileName) || !this._images.ContainsKey(key))
			{
				return;
			}
			if (!this._titleWndCtrl.Dispatcher.CheckAccess())
			{
				this._titleWndCtrl.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.SetImageInternal(key, fileName);
				}), new object[0]);
				return;
			}
			this.SetImageInternal(key, fileName);
		}

		private void SetImageInternal(string key, string fileName)
		{
			try
			{
				Image image;
				if (this._images.TryGetValue(key, out image) && null != image)
				{
					// Source is compared in string form before and after loading so value
					// storyboards can react to the image's URI. A missing source counts as an
					// empty string.
					string old_value = (null == image.Source) ? "" : image.Source.ToString();
					this.SetImageFromFile(image, fileName);
					string new_value = (null == image.Source) ? "" : image.Source.ToString();
					this.ProcessRegexStoryboard(image.Name, old_value, new_value);
					// Unlike the text path, there is no early exit for an unchanged value.
					// Recursion ends at the first missing "_COPY" name, and an exception stops
					// propagation to the copies.
					this.SetImageInternal(key + "_COPY", fileName);
				}
			}
			catch (Exception ex)
			{
				if (this._logger != null)
				{
					this._logger.LogText(string.Concat(new string[]
					{
						"Plugin: ",
						base.GetType().Name,
						". Unable to load image. Name: ",
						key,
						". FileName: ",
						fileName,
						". Exception: ",
						ex.Message
					}));
				}
			}
		}

		protected void SetImageFromFile(Image img, string fileName)
		{
			if (null != img)
			{
				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage.BeginInit();
				bitmapImage.UriSource = new Uri(fileName);
				bitmapImage.EndInit();
				img.Source = bitmapImage;
			}
		}

		/// <summary>
		/// Replaces the caller's list contents with the names of the text blocks currently indexed.
		/// </summary>
		public void GetWindowTextBlocksNames(List<string> textBlocks)
		{
			if (textBlocks == null)
			{
				return;
			}
			textBlocks.Clear();
			foreach (string item in this._textBlocks.Keys)
			{
				if (!textBlocks.Contains(item))
				{
					textBlocks.Add(item);
				}
			}
		}

		public void LoadXaml(string fileName)
		{
			// Resetting first means a failed parse leaves no control loaded. _lastLoadedXAML is
			// recorded before parsing, so it holds the file name even when loading then fails.
			this.ResetCtrls();
			using (StreamReader streamReader = new StreamReader(fileName))
			{
				this._lastLoadedXAML = fileName;
				this.LoadCtrls(streamReader.BaseStream, fileName);
			}
		}

		private void LoadCtrls(Stream stream, string fileName)
		{
			ParserContext parserContext = new ParserContext();
			string directoryName = Path.GetDirectoryName(fileName);
			// The base URI is the XAML file's folder with a trailing backslash, so relative
			// references inside the XAML resolve against that folder.
			parserContext.BaseUri = new Uri(directoryName + "\\");
			// A root element that is not a UserControl becomes null and is rejected by the
			// overload below.
			this.LoadCtrls(XamlReader.Load(stream, parserContext) as UserControl);
		}

		/// <summary>
		/// The order matters. Restricted names must be filled before enumeration, and mainCanvas
		/// must be found because the element searches start there. Subclass descriptors go into
		/// _sbs before the reflection-found ones. _titleWndCtrl is set last, so setters stay
		/// inactive until loading completes.
		/// </summary>
		private void LoadCtrls(UserControl ctrl)
		{
			if (ctrl == null)
			{
				throw new ArgumentNullException("ctrl");
			}
			this.FillRestrictedNames();
			this.mainCanvas = (ctrl.FindName(TitleWindowBase<S>.s_mainCanvas) as Canvas);
			if (null == this.mainCanvas)
			{
				throw new NotSupportedException("There is no <Canvas x:Name='mainCanvas' /> element.");
			}
			this._sbs = new List<StoryboardDesc<S>>();
			this.LoadCtrlsInternal(ctrl, this._sbs);
			this.LoadStoryboards(ctrl);
			// _textBlocksValueStoryboards is not cleared here. LoadRegexStoryboards removes and
			// rebuilds entries only for the names it meets.
			this._textBlocks.Clear();
			this.EnumAllTextBlocks(ctrl);
			this._images.Clear();
			this.EnumAllImages(ctrl);
			this._imageBrushes.Clear();
			this.EnumAllImageBrushes(ctrl);
			this._colorBrushes.Clear();
			this.EnumAllColorBrushes(ctrl);
			this._titleWndCtrl = ctrl;
		}

		public void GetUserControl(out UserControl ctrlWnd)
		{
			ctrlWnd = this._titleWndCtrl;
		}

		/// <summary>
		/// Parses the file separately and leaves the loaded control untouched. The mainCanvas entry
		/// is recorded as critical, and the subclass and reflection checks follow before the list
		/// is summed up into state. A root that is not a UserControl gives Error, and parse
		/// exceptions propagate to the caller.
		/// </summary>
		public void CheckXaml(string fileName, List<AbsentElementDesc> absentElements, out PluginState state)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentException("fileName");
			}
			if (null == absentElements)
			{
				throw new ArgumentNullException("absentElements");
			}
			state = PluginState.Error;
			absentElements.Clear();
			using (StreamReader streamReader = new StreamReader(fileName))
			{
				UserControl userControl = XamlReader.Load(streamReader.BaseStream, new ParserContext
				{
					BaseUri = new Uri(Path.GetDirectoryName(fileName) + "\\")
				}) as UserControl;
				if (null == userControl)
				{
					state = PluginState.Error;
				}
				else
				{
					absentElements.Add(new AbsentElementDesc("<Canvas x:Name='" + TitleWindowBase<S>.s_mainCanvas + "' />", userControl.FindName(TitleWindowBase<S>.s_mainCanvas) as Canvas != null, true));
					this.CheckXamlInternal(userControl, absentElements);
					TitleWindowHelper.CheckStoryboards(userControl, this, absentElements);
					TitleWindowHelper.GetPluginState(absentElements, out state);
				}
			}
		}

		private void ResetCtrls()
		{
			this._titleWndCtrl = null;
			this._sbs = null;
			this.ResetCtrlsInternal();
		}

		protected abstract void LoadCtrlsInternal(UserControl ctrl, List<StoryboardDesc<S>> storyboards);

		protected abstract void ResetCtrlsInternal();

		protected abstract void CheckXamlInternal(UserControl ctrl, List<AbsentElementDesc> absentElements);

		/// <summary>
		/// The base version leaves the list empty. Overrides can add names so those elements are
		/// kept out of the generic text and image indexes.
		/// </summary>
		protected virtual void FillRestrictedNames()
		{
			this._restrictedNames.Clear();
		}

		private void EnumAllColorBrushes(UserControl ctrl)
		{
			if (null == ctrl)
			{
				return;
			}
			foreach (object item in ctrl.Resources)
			{
				// Only this control's own resource entries are scanned. Keys are turned into
				// strings, and the first brush under a given key is kept.
				DictionaryEntry dictionaryEntry = (DictionaryEntry)item;
				if (dictionaryEntry.Value is SolidColorBrush)
				{
					SolidColorBrush solidColorBrush = dictionaryEntry.Value as SolidColorBrush;
					string key = dictionaryEntry.Key.ToString();
					if (!string.IsNullOrEmpty(key) && null != solidColorBrush && !this._colorBrushes.ContainsKey(key))
					{
						this._colorBrushes.Add(key, solidColorBrush);
					}
				}
			}
		}

		private void EnumAllImageBrushes(UserControl ctrl)
		{
			if (null == ctrl)
			{
				return;
			}
			foreach (object item in ctrl.Resources)
			{
				DictionaryEntry dictionaryEntry = (DictionaryEntry)item;
				if (dictionaryEntry.Value is ImageBrush)
				{
					ImageBrush imageBrush = dictionaryEntry.Value as ImageBrush;
					string key = dictionaryEntry.Key.ToString();
					if (!string.IsNullOrEmpty(key) && null != imageBrush && !this._imageBrushes.ContainsKey(key))
					{
						this._imageBrushes.Add(key, imageBrush);
					}
				}
			}
		}

		private void EnumAllImages(UserControl ctrl)
		{
			// Walks the visual tree below mainCanvas, not below ctrl; ctrl is used only to look up
			// value storyboards in its resources.
			TitleWindowHelper.EnumAllChildElementsOfType<Image>(this.mainCanvas, delegate(Image img)
			{
				if (null != img && !string.IsNullOrEmpty(img.Name) && !this._restrictedNames.Contains(img.Name))
				{
					this._images.Add(img.Name, img);
					this.LoadRegexStoryboards(ctrl, img.Name);
					RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
				}
			});
		}

		private void EnumAllTextBlocks(UserControl ctrl)
		{
			TitleWindowHelper.EnumAllChildElementsOfType<TextBlock>(this.mainCanvas, delegate(TextBlock t)
			{
				if (null != t && !string.IsNullOrEmpty(t.Name) && !this._restrictedNames.Contains(t.Name))
				{
					this._textBlocks.Add(t.Name, t);
					this.LoadRegexStoryboards(ctrl, t.Name);
				}
			});
		}

		/// <summary>
		/// The reflection helper collects descriptors from this object's fields. Only those typed
		/// StoryboardDesc&lt;S&gt; are appended after the subclass ones.
		/// </summary>
		private void LoadStoryboards(UserControl ctrl)
		{
			List<object> storyboards = new List<object>();
			TitleWindowHelper.LoadStoryboards(ctrl, this, storyboards);
			this._sbs.AddRange(from sbDesc in storyboards.OfType<StoryboardDesc<S>>()
			select sbDesc);
		}

		/// <summary>
		/// Collects resources named element name, '+' and a pattern, whose storyboards have a fixed
		/// Duration. For example, "Score+\d+" stores pattern \d+ for element Score. The set is kept
		/// only if it has an exact "Default" key, so every stored set has a fallback.
		/// </summary>
		private void LoadRegexStoryboards(UserControl ctrl, string name)
		{
			if (null == ctrl || string.IsNullOrEmpty(name))
			{
				return;
			}
			this._textBlocksValueStoryboards.Remove(name);
			Dictionary<string, Storyboard> sbList = new Dictionary<string, Storyboard>();
			string searchFor = name + TitleWindowBase<S>.s_regexStoryBoardNameDelimeter.ToString();
			foreach (object resourceKey in ctrl.Resources.Keys)
			{
				string key = resourceKey.ToString();
				if (key.StartsWith(searchFor))
				{
					Storyboard storyboard = ctrl.Resources[resourceKey] as Storyboard;
					if (storyboard != null && storyboard.Duration.HasTimeSpan)
					{
						string pattern = key.Substring(searchFor.Length);
						if (!sbList.ContainsKey(pattern))
						{
							sbList.Add(pattern, storyboard);
						}
					}
				}
			}
			if (sbList.Count > 0 && sbList.ContainsKey(TitleWindowBase<S>.s_defaultRegexSbName))
			{
				this._textBlocksValueStoryboards.Add(name, sbList);
			}
		}

		/// <summary>
		/// These lookups let TitleWindowHelper.AddXamlParam decide how to treat a parameter name.
		/// </summary>
		public bool ContainsImage(string name)
		{
			return this._images.ContainsKey(name);
		}

		public bool ContainsImageBrush(string name)
		{
			return this._imageBrushes.ContainsKey(name);
		}

		public bool ContainsTextBlock(string name)
		{
			return this._textBlocks.ContainsKey(name);
		}

		public bool ContainsColor(string name)
		{
			return this._colorBrushes.ContainsKey(name);
		}

		protected ILogger _logger;

		/// <summary>
		/// Null until a XAML file loads. It holds both the subclass descriptors and the
		/// reflection-found descriptors.
		/// </summary>
		protected List<StoryboardDesc<S>> _sbs;

		/// <summary>
		/// One slot per storyboard index. A null slot means no storyboard is active there.
		/// </summary>
		protected StoryboardState<S>[] _sbStates;

		protected readonly Dictionary<string, Image> _images = new Dictionary<string, Image>();

		private readonly Dictionary<string, ImageBrush> _imageBrushes = new Dictionary<string, ImageBrush>();

		private readonly Dictionary<string, SolidColorBrush> _colorBrushes = new Dictionary<string, SolidColorBrush>();

		protected readonly Dictionary<string, TextBlock> _textBlocks = new Dictionary<string, TextBlock>();

		/// <summary>
		/// Maps an element name to its pattern-to-storyboard table, which always includes a Default
		/// entry.
		/// </summary>
		protected readonly Dictionary<string, Dictionary<string, Storyboard>> _textBlocksValueStoryboards = new Dictionary<string, Dictionary<string, Storyboard>>();

		protected readonly List<string> _restrictedNames = new List<string>();

		private readonly Dictionary<string, TextBlockDependencyPair> _txtBlocksDependencies = new Dictionary<string, TextBlockDependencyPair>();

		private static readonly char s_regexStoryBoardNameDelimeter = '+';

		private static readonly string s_defaultRegexSbName = "Default";

		protected static readonly string s_mainCanvas = "mainCanvas";

		/// <summary>
		/// Assigned only at the end of LoadCtrls. While it is null, the public setters ignore
		/// calls.
		/// </summary>
		protected UserControl _titleWndCtrl;

		protected Canvas mainCanvas;

		protected string _lastLoadedXAML;
	}
}
