/*
 * Builds the welcome page's greeting and an HTML snippet that plays the welcome video. It picks an
 * embedded frame or an HTML5 video element according to AppManager's VideoEmbedMethod.
 * OpenVideoCommand opens the same Source address outside the page.
 */
using System;
using System.Windows.Input;
using GaldeVia.Helpers;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class WelcomePageViewModel : BaseViewModel
    {
        /// <summary>
        /// Source is chosen once per instance, but HtmlContent rereads the method on each get, so
        /// the two agree only while the setting is unchanged.
        /// </summary>
        string Source = AppManager.GetInstance().VideoEmbedMethod == Models.Enums.VideoEmbedMethod.IFrameYoutube ?
                                                                       "https://www.youtube.com/embed/RimFfFYEAAI" :
                                                                       "https://media.example/videos/Welcome.mp4";
        public string HtmlContent
        {
            get
            {
                string html;

                if(AppManager.GetInstance().VideoEmbedMethod == Models.Enums.VideoEmbedMethod.IFrameYoutube)
                {
                    // The frame takes Source with query options appended and fills the zero-margin
                    // page.
                    html = @"
                                <html style='margin:0px;padding:0px'>
                                <body style='margin:0px;padding:0px'>
                                <iframe width='100%' Height='100%' src='{source}?rel=0&modestbranding=1&showinfo=0' frameborder='0' allowfullscreen />
                                </body></html>".Replace("{source}", Source);
                } else
                {
                    // The poster path is Source with every "mp4" replaced by "png".
                    html = @"
                            <!DOCTYPE html>
                            <html style='margin:0px;padding:0px'>
                            <body style='margin:0px;padding:0px'>
                            <video width='100%' height='100%' poster='{sourcepng}' controls>
                            <source src='{source}' type='video/mp4' />
                            Your browser does not support the video tag
                            </video>
                            </body>
                            </html>".Replace("{source}", Source).Replace("{sourcepng}", Source.Replace("mp4","png"));
                }

                return html;
            }
        }

        public string Greeting { get; set; }
        public ICommand OpenVideoCommand { get; set; }

        public WelcomePageViewModel()
        {
            OpenVideoCommand = new Command(OnOpenVideoPressed);
            // Reads the current user's first name once, at construction. Greeting raises no change
            // notification, so a later name change does not update it.
            Greeting = "Congratulations on your new place " + AppManager.GetInstance().CurrentUser.FirstName + ".";
        }

        void OnOpenVideoPressed(object obj)
        {
            try
            {
                // Any failure building or opening the Uri is passed to Debug.LogException and not
                // rethrown.
                Device.OpenUri(new Uri(Source));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
