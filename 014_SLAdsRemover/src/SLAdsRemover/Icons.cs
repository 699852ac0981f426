/*
 * Loads the application's embedded .ico resources by name and exposes the first frame of each as a
 * shared static bitmap for status and button images.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.ServiceModel;

namespace SLAdsRemover
{
	public class Icons
	{
		private static BitmapSource Get(string name)
		{
			var decoder = new IconBitmapDecoder(
			new Uri("pack://application:,,,/SLAdsRemover;component/Icons/" + name + ".ico"),
			BitmapCreateOptions.None,
			BitmapCacheOption.None);

			return decoder.Frames[0];
		}

		/// <summary>
		/// These fields are filled when the class is first used, so a missing resource shows up as
		/// a type-initialization error.
		/// </summary>
		public static readonly BitmapSource GreenCam = Get("1_green_cam_2");
		public static readonly BitmapSource GreenFilm = Get("1_green_film_11");
		public static readonly BitmapSource Red = Get("1_red_1");
		public static readonly BitmapSource Yellow = Get("1_yellow_1");

		public static readonly BitmapSource Cam2 = Get("2_cam_2");
		public static readonly BitmapSource Film2 = Get("2_film_new");
		public static readonly BitmapSource Stop1 = Get("2_stop_new_1");
		public static readonly BitmapSource Stop2 = Get("2_stop_new_2");
		public static readonly BitmapSource Stop3 = Get("2_stop_new_3");

	}
}
