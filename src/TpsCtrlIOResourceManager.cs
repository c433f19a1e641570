/*
 * Translates I/O configuration attribute names and values into localized text. The lookup uses a
 * rules XML file and a per-language text XML file read from the controller. All instances share
 * the controller, the file-system objects and the two file buffers. A reference count creates
 * these objects for the first instance and releases them when the last is disposed. Buffers load
 * lazily on the first lookup. A lookup walks the rules for the I/O type, then the attribute, then
 * its value, to find a resource ID, and the text file then gives the string for that ID. Every
 * step falls back to the caller's input when nothing matches.
 */
using System;
using System.Xml;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Globalization;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    public sealed class TpsCtrlIOResourceManager : IDisposable
    {
        /// <summary>
        /// Shared by all instances. It is created only off Windows CE, where it supplies the system
        /// path, and stays null on Windows CE.
        /// </summary>
        private static Controller _dclController = null;
        /// <summary>
        /// Shared file access used on Windows CE to copy the XML files into /Temp.
        /// </summary>
        private static FileSystem _dclFS = null;

        /// <summary>
        /// Count of live instances: the first creates the shared objects and the last one disposed
        /// releases them.
        /// </summary>
        private static int _refCnt = 0;
        /// <summary>
        /// Guards the count and the shared objects: the finalizer thread disposes too.
        /// </summary>
        private static readonly object _refLock = new object();
        private bool _isDisposed = false;

        /// <summary>
        /// Whole contents of the rules and text files. They load on first use and are kept even
        /// after the last instance is disposed.
        /// </summary>
        private static string _xmlRulesBuffer = string.Empty;
        private static string _xmlTextBuffer = string.Empty;
        /// <summary>
        /// The language the text buffer was read in; a change of language loads both files again.
        /// </summary>
        private static string _xmlTextLanguage = string.Empty;

        private const string _fileName = "TpsCtrlIOResourceManager.cs";

        #region Constructor
        public TpsCtrlIOResourceManager() 
        {
            try
            {
                lock (_refLock)
                {
                    // Shared objects are created only when no instance is live. If creation throws,
                    // the increment below is skipped and the instance counts as disposed, so its
                    // finalizer does not decrement.
                    if (_refCnt == 0)
                    {
                        if (System.Environment.OSVersion.Platform != PlatformID.WinCE)
                        {
                            if (_dclController == null)
                            {
                                _dclController = new Controller();
                            }
                        }

                        if (_dclFS == null)
                        {
                            _dclFS = new FileSystem();
                        }
                    }				
				
                    _refCnt++;
                }
            }
            catch (System.Exception ex)
            {
                _isDisposed = true;
                ExceptionHelp.GenerateException(this, "TpsCtrlIOResourceManager", ex);
            }
        }
        #endregion

        #region Destructor
        /// <summary>
        /// The finalizer goes through the same Dispose, whose _isDisposed flag stops an instance
        /// from decrementing the count twice.
        /// </summary>
        ~TpsCtrlIOResourceManager() 
        {
            ((IDisposable)(this)).Dispose();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Each helper returns its own input on a miss, so the equality checks detect failure.
        /// Example: value V mapped to ID R with text T returns T. If R has no text entry, getText
        /// returns R and the result falls back to V.
        /// </summary>
        public string GetString(string ioType, string attributeName, string attributeValue)
        {
            string s = attributeValue;
            try
            {
                // Loading is retried on any call while either buffer is still empty, and done
                // again when the language has changed.
                if (_xmlRulesBuffer == string.Empty || _xmlTextBuffer == string.Empty || _xmlTextLanguage != TpsCultureInfo.GetLanguage())
                {
                    uploadXMLFile();
                }

                string resID = getCfgAttributeValueResID(ioType, attributeName, attributeValue);

                if (resID != attributeValue)
                {
                    s = getText(resID);
                }

                if (s == resID)
                {
                     s = attributeValue;
                }
            }
            catch (System.Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceUnhandledSystemExceptions(this, "GetString", ex);
                s = attributeValue;
            }

            return s;
        }

        /// <summary>
        /// The same lookup for the attribute name itself; the resource ID is taken from the
        /// attribute's own element.
        /// </summary>
        public string GetString(string ioType, string attributeName)
        {
            string s = attributeName;
            try
            {
                if (_xmlRulesBuffer == string.Empty || _xmlTextBuffer == string.Empty || _xmlTextLanguage != TpsCultureInfo.GetLanguage())
                {
                    uploadXMLFile();
                }

                string resID = getCfgAttributeResID(ioType, attributeName);

                if (resID != attributeName)
                {
                    s = getText(resID);
                }

                if (s == resID)
                {
                    s = attributeName;
                }
            }
            catch (System.Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceUnhandledSystemExceptions(this, "GetString", ex);
                s = attributeName;
            }

            return s;
        }

        #endregion
        #region Private helpers
        /// <summary>
        /// Scans every element of the text file and returns the text of the first one whose
        /// resourceID matches. On a miss it returns the ID unchanged so callers can tell.
        /// </summary>
        private static string getText(string resourceID)
        {
            try
            {
                XmlTextReader xr = createXmlTextReader(_xmlTextBuffer);

                while (xr.Read())
                {
                    if (xr.NodeType == XmlNodeType.Element && xr.GetAttribute("resourceID") == resourceID)
                    {
                        return xr.ReadString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(_fileName, "getText", ex);
            }

            return resourceID;
        }

        /// <summary>
        /// Narrows in three passes, each on a fresh reader over the previous fragment. It finds the
        /// first element whose cfgName is ioType, then the first inside it whose cfgName is
        /// attributeName, then that element's CfgValue elements. The CfgValue whose text equals
        /// attributeValue exactly, case-sensitive, supplies the resourceID.
        /// </summary>
        private static string getCfgAttributeValueResID(string ioType, string attributeName, string attributeValue)
        {
            try
            {
                XmlTextReader xr = createXmlTextReader(_xmlRulesBuffer);

                string attributeNode = getNode(xr, ioType);
                xr.Close();

                XmlTextReader n = createXmlTextReader(attributeNode);

                string valueNode = getNode(n, attributeName);
                n.Close();

                XmlTextReader v = createXmlTextReader(valueNode);

                while (v.Read())
                {
                    if (v.Name == "CfgValue")
                    {
                        string resID = v.GetAttribute("resourceID");
                        string value = v.ReadString();

                        if (value == attributeValue)
                        {
                            return resID;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(_fileName, "getCfgAttributeValueResID", ex);
            }

            return attributeValue;
        }

        /// <summary>
        /// The same two narrowing passes. The attribute element is the root of its fragment, so one
        /// Read lands on it and its resourceID is read directly. A missing attribute returns the
        /// name.
        /// </summary>
        private static string getCfgAttributeResID(string ioType, string attributeName)
        {
            try
            {
                XmlTextReader xr = createXmlTextReader(_xmlRulesBuffer);

                string typeNode = getNode(xr, ioType);
                xr.Close();

                XmlTextReader n = createXmlTextReader(typeNode);

                string attributeNode = getNode(n, attributeName);
                n.Close();

                XmlTextReader a = createXmlTextReader(attributeNode);

                a.Read();
                string resID = a.GetAttribute("resourceID");
                if (resID != null)
                {
                    return resID;
                }

            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(_fileName, "getCfgAttributeResID", ex);
            }

            return attributeName;
        }

        /// <summary>
        /// Matches at any depth in document order. ReadOuterXml returns the element with all its
        /// children as text, and that text becomes the next reader's input. Returns an empty string
        /// when nothing matches.
        /// </summary>
        private static string getNode(XmlTextReader r, string cfgName)
        {
            try
            {
             
                while (r.Read())
                {
                    if (r.NodeType == XmlNodeType.Element && r.GetAttribute("cfgName") == cfgName)
                    {
                        return r.ReadOuterXml();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(_fileName, "getNode", ex);
            }

            return string.Empty;		
        }

        /// <summary>
        /// Parses the string as a whole document. Whitespace nodes are dropped, and XmlResolver is
        /// null so no external DTD or entity is fetched.
        /// </summary>
        private static XmlTextReader createXmlTextReader(string xmlFragment)
        {
            XmlTextReader xtr = null;
            try
            {
                XmlParserContext ctx = new XmlParserContext(null, null, null, XmlSpace.None);
                xtr = new XmlTextReader(xmlFragment, XmlNodeType.Document, ctx);

                if (xtr != null)
                {
                    xtr.WhitespaceHandling = WhitespaceHandling.None;
                    xtr.XmlResolver = null;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(_fileName, "createXmlTextReader", ex);
            }

            return xtr;
        }

        /// <summary>
        /// Off Windows CE, reads the files under the controller's system path, choosing the text
        /// file by the current language directory. On Windows CE, each file is copied into /Temp
        /// through the shared FileSystem only if no copy exists there yet (the text file also when
        /// the language has changed since it was last read), and is then read from /Temp.
        /// </summary>
        private static void uploadXMLFile()
        {
            try
            {
                string fileRules; 
                string fileText;
                string path = string.Empty;
                string sysPath = string.Empty;
                string languageDir = TpsCultureInfo.GetLanguage();

                // In WMCE and WM2005 the built in methods to translate the text
                // does not work since we can not acces the Controller methods
                // to get the current language. Therefore we build this class to
                // overcome this problem. 
                if (System.Environment.OSVersion.Platform != PlatformID.WinCE)
                {
                    _dclController.GetSystemPath(ref path, ref sysPath);
                    // Ensures exactly one separator: a system path of root or root/ both give
                    // root/rules/cfg/EIO_cfgrules.xml.
                    if( !sysPath.EndsWith("/"))
                    {
                        sysPath += "/";
                    }
                    fileRules = string.Format("{0}rules/cfg/EIO_cfgrules.xml", sysPath);

                    fileText = string.Format("{0}language/{1}/Controller/Cfg/EIO_cfgtext.xml", sysPath, languageDir);
                }
                else
                {
                    /* use of FILE IO functions are only allowed when using GetFileUsingPath */ 
                    if (!System.IO.File.Exists(@"/Temp/EIO_cfgrules.xml"))
                    {
                        _dclFS.GetFileUsingPath(@"(RELEASE$)/rules/cfg/EIO_cfgrules.xml", @"/Temp/EIO_cfgrules.xml");
                    }
                    fileRules = @"/Temp/EIO_cfgrules.xml";

                    if (!System.IO.File.Exists(@"/Temp/EIO_cfgtext.xml") || _xmlTextLanguage != languageDir)
                    {
                        string s = string.Format(@"(RELEASE$)/language/{0}/Controller/Cfg/EIO_cfgtext.xml", languageDir);
                        _dclFS.GetFileUsingPath(s, @"/Temp/EIO_cfgtext.xml");
                    }
                    fileText = @"/Temp/EIO_cfgtext.xml";
                }

                // Both buffers are replaced. If either comes back empty, the next GetString call
                // loads both again.
                _xmlRulesBuffer = readTextOfFile(fileRules);
                _xmlTextBuffer = readTextOfFile(fileText);
                _xmlTextLanguage = languageDir;
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(_fileName, "uploadXMLFile", ex);
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(_fileName, "uploadXMLFile", ex);
            }
        }

        private static string readTextOfFile(string file)
        {
            // Starts empty and is assigned only after the whole file has been read.
            string s = string.Empty;
            try
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(file))
                {
                    s = sr.ReadToEnd();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(_fileName, "readTextOfFile", ex);
            }
            return s;
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Explicit implementation, so callers reach it through IDisposable or a using block. Each
        /// instance decrements the count once, and the last one disposes and nulls the shared
        /// controller and file system so a later constructor recreates them. The XML buffers are
        /// kept, so a new instance does not reload them.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            try
            {
                lock (_refLock)
                {
                    if (!_isDisposed)
                    {
                        _isDisposed = true;
                        _refCnt--;
                        if (_refCnt == 0)
                        {
                            if (_dclFS != null)
                            {
                                _dclFS.Dispose();
                            }
                            _dclFS = null;

                            if (_dclController != null)
                            {
                                _dclController.Dispose();
                            }
                            _dclController = null;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "readTextOfFile", ex);
            }
        }

        #endregion
    }
}
