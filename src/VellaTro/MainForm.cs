/*
 * Shows a local preview.html page in a WebView2 window and hands it the command-line values. The
 * constructor parses the arguments into an OZCommandLineInfo and then sets the page source. Once
 * the browser core exists, handlers are attached. After navigation finishes, a JSBridge over that
 * same info object is exposed to script as "bridge", and the page's RunOZViewer function is
 * called.
 */
using CommandLine;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VellaTro
{
    public class MainForm : Form
    {
        OZCommandLineInfo m_info;

		public MainForm(string[] args)
        {
			InitializeComponent();

            //Parse command line arguments
            m_info = new OZCommandLineInfo();
            // All four options are Required, so if any is missing the parse fails, WithParsed is
            // skipped and every field of m_info stays null.
            Parser.Default.ParseArguments<OZCommandLineOptions>(args)
                .WithParsed(o => {
                    if (!String.IsNullOrEmpty(o.cmd_file))
                        m_info.m_strFile = o.cmd_file;
                    if (!String.IsNullOrEmpty(o.cmd_string))
                        m_info.m_strParam = o.cmd_string;
                    if (!String.IsNullOrEmpty(o.cmd_token))
                        m_info.m_strToken = o.cmd_token;
                    if (!String.IsNullOrEmpty(o.cmd_exportpath))
                        m_info.m_strExportPath = o.cmd_exportpath;
            });

            // Parsing comes first, so m_info is already filled when navigation completes and the
            // bridge is created over it.
            RunWebview();
		}

        /// <summary>
        /// Attaches the remaining handlers once setting Source has created the browser core.
        /// </summary>
        private void WebView_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            // automatically handle received messages    
            webView.WebMessageReceived += WebView_WebMessageReceived;

            // navigation is done
            webView.NavigationCompleted += WebView_NavigationCompleted;
        }

        private void WebView_WebMessageReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
        {

        }

        /// <summary>
        /// This runs on every completed navigation, so a reload exposes the bridge and calls
        /// RunOZViewer again.
        /// </summary>
        private void WebView_NavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            //WebView2에 실행가능한 코드 Injection

            // allow the exchange of objects
            webView.EnsureCoreWebView2Async();

            // inject the object
            webView.CoreWebView2.AddHostObjectToScript("bridge", new JSBridge(m_info));

            // now you can use the object in JS
            webView.CoreWebView2.ExecuteScriptAsync("RunOZViewer()");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.webView = new Microsoft.Web.WebView2.WinForms.WebView2();
            ((System.ComponentModel.ISupportInitialize)(this.webView)).BeginInit();
            this.SuspendLayout();
            // 
            // OZNorthwindWebview
            // 
            this.webView.AllowExternalDrop = true;
            this.webView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webView.CreationProperties = null;
            this.webView.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webView.Location = new System.Drawing.Point(0, 0);
            this.webView.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.webView.Name = "OZNorthwindWebview";
            this.webView.Size = new System.Drawing.Size(829, 552);
            this.webView.TabIndex = 0;
            this.webView.ZoomFactor = 1D;
            this.webView.CoreWebView2InitializationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs>(this.WebView_CoreWebView2InitializationCompleted);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(829, 552);
            this.Controls.Add(this.webView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "MainForm";
            this.Text = "OZ EdgeViewer for Northwind";
            ((System.ComponentModel.ISupportInitialize)(this.webView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        private WebView2 webView;

        /// <summary>
        /// Builds an absolute path in the executable's folder, e.g. C:\App gives
        /// C:\App\preview.html, so the page must sit beside the executable.
        /// </summary>
        private void RunWebview()
        {
            string strPath = Application.StartupPath;
            strPath += "\\preview.html";
            webView.Source = new Uri(strPath, UriKind.Absolute);
        }
    }
}
