/*
 * Connects the shared HybridWebView to Android's WebView. When the renderer gets an element, it
 * turns JavaScript on, adds a bridge object under BridgeName and loads the element's Uri. When the
 * element is replaced, it removes the bridge and cleans up the old element. After every finished
 * page load, the web view client defines invokeCSharpAction, which calls that bridge. The bridge
 * runs on the web view's thread, finds the renderer through a weak reference and posts the data to
 * HybridWebView.InvokeAction on the main thread.
 */
using System;
using Android.Content;
using Android.Webkit;
using Ascent.Ui.Mobile.Droid;
using Ascent.Ui.Mobile.Views;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]
namespace Ascent.Ui.Mobile.Droid
{
    /// <summary>
    /// Loads HybridWebView.Uri with JavaScript on, and defines in each loaded page the script
    /// function invokeCSharpAction(data), which reaches HybridWebView.InvokeAction through a bridge
    /// object added to the web view.
    /// </summary>
    public class HybridWebViewRenderer : WebViewRenderer
    {
        const string BridgeName = "jsBridge";
        /// <summary>
        /// The script calls the bridge by the literal name jsBridge, so it must match BridgeName;
        /// renaming one alone makes every call from the page fail.
        /// </summary>
        const string InvokeCSharpActionScript = "function invokeCSharpAction(data){jsBridge.invokeAction(data);}";

        public HybridWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                // The bridge is removed before the old element is cleaned up, so the page can no
                // longer call into an element being torn down.
                Control.RemoveJavascriptInterface(BridgeName);
                ((HybridWebView)e.OldElement).Cleanup();
            }
            if (e.NewElement != null)
            {
                Control.Settings.JavaScriptEnabled = true;
                // Android exposes an added interface only to pages loaded after it was added, so
                // it has to be added before LoadUrl for the first page to reach it.
                Control.AddJavascriptInterface(new JavascriptBridge(this), BridgeName);
                Control.LoadUrl(((HybridWebView)e.NewElement).Uri);
            }
        }

        protected override WebViewClient GetWebViewClient()
        {
            // This client replaces the default one so that OnPageFinished can inject the script.
            return new JavascriptWebViewClient(this);
        }

        class JavascriptWebViewClient : FormsWebViewClient
        {
            public JavascriptWebViewClient(HybridWebViewRenderer renderer) : base(renderer)
            {
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Runs after every finished load, so a page that replaces the current one also
                // gets the function; the null callback ignores the script's result.
                view.EvaluateJavascript(InvokeCSharpActionScript, null);
            }
        }

        /// <summary>
        /// Called by the page's script on the web view's own thread; the call is handed to the
        /// HybridWebView on the main thread.
        /// </summary>
        class JavascriptBridge : Java.Lang.Object
        {
            /// <summary>
            /// Held weakly so the bridge, which the web view keeps, does not keep the renderer
            /// alive; a collected renderer, or one whose element is not a HybridWebView, makes a
            /// call do nothing.
            /// </summary>
            readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

            public JavascriptBridge(HybridWebViewRenderer renderer)
            {
                hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(renderer);
            }

            /// <summary>
            /// Android exposes only methods that carry JavascriptInterface, and Export gives the
            /// Java name invokeAction that the script calls.
            /// </summary>
            [JavascriptInterface]
            [Export("invokeAction")]
            public void InvokeAction(string data)
            {
                if (hybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer renderer) && renderer.Element is HybridWebView hybridWebView)
                {
                    Device.BeginInvokeOnMainThread(() => hybridWebView.InvokeAction(data));
                }
            }
        }
    }
}
