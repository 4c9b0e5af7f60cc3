/*
 * Lets page script read the parsed command-line values, read local files as Base64, and write
 * Base64 exports into the export folder. Each saved path is recorded until saveExportEnd prints
 * them in a tagged console block and exits. errorCommand prints a tagged error block and also
 * exits. Both print only when an export path was given.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VellaTro
{
    public class OZCommandLineInfo
    {
        public string m_strFile;
        public string m_strParam;
        public string m_strToken;
        public string m_strExportPath;
    }

    /// <summary>
    /// Host objects handed to script through AddHostObjectToScript must be COM-visible, which these
    /// attributes provide.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class JSBridge
    {
        OZCommandLineInfo m_info;

        /// <summary>
        /// Paths written by saveExport since the last saveExportEnd, in write order.
        /// </summary>
        List<String> m_files;

        public JSBridge(OZCommandLineInfo info)
        {
            m_info = info;
            m_files = new List<string>();
        }
        public string getToken()
        {
            return m_info.m_strToken;
        }
        public string getParam()
        {
            return m_info.m_strParam;
        }
        public string getMyPath()
        {
            // Backslashes become forward slashes, so C:\App gives C:/App/ for use in script.
            return (Application.StartupPath + "\\").Replace('\\', '/');
        }
        public string getOZResource_local(string strUrl)
        {
            try
            {
                strUrl = strUrl.Replace("file://", "");
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(System.IO.File.Open(strUrl, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)))
                {
                    long len = reader.BaseStream.Length;
                    return System.Convert.ToBase64String(reader.ReadBytes((int)len));
                }
            }
            catch (System.Exception)
            {

            }
            return "@error@";
        }
        public void saveExport(String szName, String szFile)
        {
            try
            {
                // With no export path nothing is written, and decode or write errors are
                // swallowed, so script gets no failure signal.
                if (!String.IsNullOrEmpty(m_info.m_strExportPath))
                {
                    String szSavePath = m_info.m_strExportPath + "\\" + szName;
                    // Rejects names that resolve outside the export folder, e.g. ..\x.pdf.
                    if (!IsInsideFolder(m_info.m_strExportPath, szSavePath))
                        return;
                    byte[] origBuff = System.Convert.FromBase64String(szFile);
                    using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new System.IO.FileStream(szSavePath, System.IO.FileMode.Create)))
                    {
                        writer.Write(origBuff);
                        m_files.Add(szSavePath);
                    }

                }
            }
            catch (System.Exception)
            {

            }
            return;
        }
        /// <summary>
        /// Appending the separator stops a sibling such as C:\out2 from passing as inside C:\out;
        /// case is ignored.
        /// </summary>
        private static bool IsInsideFolder(String szFolder, String szPath)
        {
            String szBase = System.IO.Path.GetFullPath(szFolder);
            if (!szBase.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                szBase += System.IO.Path.DirectorySeparatorChar;
            String szFull = System.IO.Path.GetFullPath(szPath);
            return szFull.StartsWith(szBase, StringComparison.OrdinalIgnoreCase);
        }
        public void saveExportEnd()
        {
            String szResult = "";
            
            if (!String.IsNullOrEmpty(m_info.m_strExportPath)) {
                //m_info.m_strExportPath 와 file 을 ‘|’ 로 연결해서 콘솔에 출력
                for(int i = 0; i < m_files.Count; i++)
                {
                    szResult += m_files[i];
                    if (i != m_files.Count - 1)
                        szResult += "|";
                }
                // Wraps the export folder and the path list in fixed lines; two files give a|b
                // with no trailing bar.
                string consoleText =
                    "<oz export dlg>\n" +
                    "1" +
                    "\n" + m_info.m_strExportPath + "\n" +
                    "noname" +
                    "\n" +
                    "1" +
                    "\n" + szResult +
                    "\n</oz export dlg>\n";
                Console.Write(consoleText);
                m_files.Clear();
            }
            //OZ Viewer 실행 종료
            Application.Exit();
        }

        /// <summary>
        /// Writes to the console only when an export path was given, but always ends the
        /// application.
        /// </summary>
        public void errorCommand(String code, String message, String detailmessage, String reportname)
        {
            if (!String.IsNullOrEmpty(m_info.m_strExportPath))
            {
                string consoleText = 
                    "<oz app error>\n" + code + "\n" + message + "\n" + detailmessage + "\n" + reportname + "\n</oz app error>\n";
                Console.Write(consoleText);
            }
            
            Application.Exit();
        }
    }
}
