// Stand-in for the WebView2 control (Microsoft.Web.WebView2), which hosts the Windows-only Edge WebView2 runtime.
// No rendering, DOM or network: it runs a local page's inline <script> blocks in Jint and raises the control's
// events in the runtime's order, from the message loop once the control's window exists.
using Jint;
using Jint.Native;
using Jint.Native.Json;
using Jint.Native.Object;
using Microsoft.Web.WebView2.Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        Engine m_engine = new Engine();

        internal CoreWebView2()
        {
            m_engine.Execute("var chrome = { webview: { hostObjects: { sync: {} } } };");
        }

        /// <summary>
        /// This stub sets the object only under chrome.webview.hostObjects.sync, as a Jint wrapper,
        /// while the real control also exposes an asynchronous proxy under
        /// chrome.webview.hostObjects.
        /// </summary>
        public void AddHostObjectToScript(string name, object rawObject)
        {
            ObjectInstance sync = m_engine.Evaluate("chrome.webview.hostObjects.sync").AsObject();
            sync.Set(name, JsValue.FromObject(m_engine, rawObject));
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            JsValue result = m_engine.Evaluate(javaScript);
            return Task.FromResult(new JsonSerializer(m_engine).Serialize(result).ToString());
        }

        internal void RunPage(string path)
        {
            foreach (Match script in Regex.Matches(File.ReadAllText(path), @"<script>([\s\S]*?)</script>"))
            {
                m_engine.Execute(script.Groups[1].Value);
            }
        }
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        Uri m_source;

        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; }
        public double ZoomFactor { get; set; }
        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        /// <summary>
        /// This stub never raises this event, while the real control raises it when the page posts
        /// a web message.
        /// </summary>
        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        public Uri Source
        {
            get { return m_source; }
            set
            {
                m_source = value;
                if (IsHandleCreated)
                    BeginInvoke(new Action(Navigate));
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// The core is created and CoreWebView2InitializationCompleted is raised at once, on the
        /// caller's thread, with empty args, whereas the real control starts the browser
        /// asynchronously and its args carry IsSuccess.
        /// </summary>
        public Task EnsureCoreWebView2Async()
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2();
                CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
            }
            return Task.FromResult(0);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (m_source != null)
                BeginInvoke(new Action(Navigate));
        }

        private void Navigate()
        {
            EnsureCoreWebView2Async();
            CoreWebView2.RunPage(m_source.LocalPath);
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
        }
    }
}
