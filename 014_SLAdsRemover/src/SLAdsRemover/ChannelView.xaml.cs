/*
 * Shows one channel's status row and lets the operator switch its state. ShowInfo is meant to be
 * called again and again: it disables the control while Process cannot take commands, otherwise
 * picks a state icon and tooltip and shows the timeout. In the expanded view it also refreshes
 * previews and configuration, but only when Process.Info flags them as changed. The three buttons
 * send a target state to the server through SetState.
 */
using SLAppWork;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SLAdsRemover
{
	/// <summary>
	/// Interaction logic for ChannelView.xaml
	/// </summary>
	public partial class ChannelView : UserControl
	{
		static TransString mVideo = "#Video through in progress";
		static TransString mSub = "#Substitution in progress";
		static TransString mPass = "#Substitution disabled";
		
		public Process Process;

		public ChannelView()
		{
			InitializeComponent();
			new WPFTranslation(this);
			Rich.SetImageContent(buttonStart, Icons.Film2);
			Rich.SetImageContent(buttonStop, Icons.Cam2);
			Rich.SetImageContent(buttonPause, Icons.Stop1);
			// Stays disabled until ShowInfo finds that Process can take commands.
			IsEnabled = false;
		}

		public void SetCompact(bool compact)
		{
			// Compact mode hides the preview panel, which also stops ShowInfo from updating
			// previews and configuration.
			panelViews.Visibility = compact ? Visibility.Collapsed : Visibility.Visible;
		}

		public void ShowConfig()
		{
			imageLogo.Source = Process.Logo;
			labelName.Content = Process.Config.Name;
			textTask.Text = Process.Config.Task;
		}

		public void ShowInfo()
		{
			if (!Process.CanCommand)
			{
				IsEnabled = false;
				return;
			}
			IsEnabled = true;

			switch (Process.Info.StateInfo.State)
			{
				case ProcessStateEnum.Bypass:
					Rich.SetImageContent(labelState, Icons.Yellow);
					labelState.ToolTip = mPass;
					break;

				case ProcessStateEnum.Error:
					Rich.SetImageContent(labelState, Icons.Red);
					labelState.ToolTip = Process.ErrorText;
					break;

				case ProcessStateEnum.Live:
					Rich.SetImageContent(labelState, Icons.GreenCam);
					labelState.ToolTip = mVideo;
					break;

				case ProcessStateEnum.Task:
					Rich.SetImageContent(labelState, Icons.GreenFilm);
					labelState.ToolTip = mSub;
					break;

				default:
					Rich.SetImageContent(labelState, null);
					labelState.ToolTip = null;
					break;
			}

			textTimeout.Text = Process.Info.StateInfo.Timeout.ToIString();
			// While compact, previews and config keep their old content; once visible they refresh
			// only on a later change flag.
			if (panelViews.Visibility != Visibility.Visible)
				return;
			if (Process.Info.PreviewFrameChanged)
			{
				imageInput.Source = Process.InputPreview;
				imageOutput.Source = Process.OutputPreview;
			}
			if (Process.Info.ConfigChanged)
				ShowConfig();
		}

		void SetState(ProcessStateEnum state)
		{
			((ServerConnection)Process.Server).SetStateToServer(Process, state);
		}

		private void buttonStart_Click(object sender, RoutedEventArgs e)
		{
			SetState(ProcessStateEnum.Task);
		}

		private void buttonStop_Click(object sender, RoutedEventArgs e)
		{
			SetState(ProcessStateEnum.Live);
		}

		private void buttonPause_Click(object sender, RoutedEventArgs e)
		{
			SetState(ProcessStateEnum.Bypass);
		}
	}

}
