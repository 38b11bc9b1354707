/*
 * Wraps a cleaning video record for display, copying its category, description and source into
 * itself, and offers two ways to play it. HtmlContent builds a small HTML page for an in-app web
 * view, choosing between an HTML5 video element and an iframe from the app-wide embed setting held
 * by AppManager. OpenVideoCommand logs the action and hands a rewritten URL to the device to open
 * outside the app.
 */
using System;
using System.Windows.Input;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class CleaningVideoViewModel : CleaningVideo
    {
        public ICommand OpenVideoCommand { set; get; }

        public CleaningVideoViewModel(CleaningVideo cleaningVideo)
        {
            // The command handler reads Source when it runs, not when it is bound, so setting
            // Source on the next lines is early enough.
            OpenVideoCommand = new Command(OnOpenVideoPressed);
            Category = cleaningVideo.Category;
            Description = cleaningVideo.Description;
            Source = cleaningVideo.Source;
        }

        public string HtmlContent
        {
            get
            {
                // Poster URL comes from replacing every "mp4" in Source with "png", e.g.
                // ".../clean.mp4" becomes ".../clean.png".
                if (AppManager.GetInstance().VideoEmbedMethod == VideoEmbedMethod.Html5Video)
                    return @"
                            <!DOCTYPE html>
                            <html style='margin:0px;padding:0px'>
                            <body style='margin:0px;padding:0px'>
                            <video width='100%' height='100%' poster='{sourcepng}' controls>
                                <source src='{source}' type='video/mp4' />
                                Your browser does not support the video tag
                            </video>
                            </body>
                            </html>".Replace("{source}", Source).Replace("{sourcepng}", Source.Replace("mp4", "png"));

                // Any other embed method gets an iframe, with player query parameters appended
                // straight after Source.
                return @"
                                <html style='margin:0px;padding:0px'>
                                <body style='margin:0px;padding:0px'>
                                <iframe width='100%' Height='100%' src='{source}?rel=0&modestbranding=1&showinfo=0' frameborder='0' allowfullscreen />
                                </body></html>".Replace("{source}", Source);

            }
        }

        public void OnOpenVideoPressed(object source)
        {
            try
            {
                AppManager.GetInstance().SaveUserActivity(ProgramSection.Prepare.ToString(), ActivityActionType.Miscellaneous, 0, 0, "", $"Cleaning Video Opened Externally: {Description} {Source}");

                // "embed" is swapped for "watch" and the query string is appended with a leading
                // "?", e.g. ".../embed/abc" opens ".../watch/abc?rel=0&...&autoplay=1".
                Device.OpenUri(new Uri(Source.Replace("embed", "watch") + "?rel=0&modestbranding=1&showInfo=0&autoplay=1"));
            }
            catch (Exception exception)
            {
                // Failures in logging or opening the URI are logged and swallowed, so the command
                // never throws into the UI.
                Helpers.Debug.LogException(exception);
            }
        }
    }
}
