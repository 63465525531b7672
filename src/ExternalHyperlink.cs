using System;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace CalUI
{
    /// <summary>
    /// Need to create a custom hyperlink since we can't access the URL source to the other hyperlinks.
    /// Fix from here: http://stackoverflow.com/questions/678838/determining-the-uri-of-a-hyperlink-that-caused-requestnavigate-to-fire
    /// </summary>
    public sealed class ExternalHyperlink : Hyperlink
    {
        public ExternalHyperlink()
            : base()
        {
            // Every instance opens its own NavigateUri, so markup needs no RequestNavigate handler
            // for each link.
            RequestNavigate += NavigateByDefaultProcess;
        }

        void NavigateByDefaultProcess(object sender, RequestNavigateEventArgs e)
        {
            Uri url = this.NavigateUri;
            // Relative or missing URIs are ignored, because they cannot be handed to the shell as
            // a document to open.
            if (url != null && url.IsAbsoluteUri)
                System.Diagnostics.Process.Start(url.ToString());
        }
    }
}
