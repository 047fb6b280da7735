/*
 * Shows the text passed to the constructor and offers a button that opens the SteamVR drivers
 * folder under the Steam install, closing the dialog afterwards.
 */
using System.Diagnostics; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Input; 
using ValrevioWpfCommon; 

namespace GALVAFEN.Dialogs 
{ 
	public partial class CheckSteamDrivers: Window  

	{ 
		public CheckSteamDrivers(string str) 
		{ 
			InitializeComponent(); 
			// The caller's string is shown exactly as given, with no formatting.
			listfile.Text = str;
        } 

		private void GoBackBtn_Click(object sender, RoutedEventArgs e) 
		{ 
			Close(); 
		} 

		private void GoBackBtn_Copy_Click(object sender, RoutedEventArgs e) 
		{ 
			 // The relative drivers path is appended to the Steam path with no separator added
			 // here.
			 Process.Start(CommonFun.GetSteamPath() + @"steamapps\common\SteamVR\drivers");
			Close(); 
		} 


		#region 窗口移动事件 
		private void OnMouseMoveWindow(object sender, MouseEventArgs e) 
		{ 
			// DragMove is only valid while the left button is down, hence the check.
			if (e.LeftButton == MouseButtonState.Pressed) 
			{ 
				this.DragMove(); 
			} 
		} 
		#endregion 


	} 
} 
