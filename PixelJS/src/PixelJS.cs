/*
 * Runs a user-edited JavaScript program inside a vvvv node, using one JavascriptContext that holds
 * the helper scripts, pin objects and user functions. The constructor loads misc.js, events.js and
 * pins.js from the js folder next to the assembly and derives a per-node save file, then calls
 * Load. Load and the editor's OK close rescan the script for PinOut/PinIn declarations
 * (UpdatePins), which creates or deletes host pins and trims the script into actScript. Run hoists
 * function definitions out of actScript (ExecuteFunctions), runs the rest, and copies modified JS
 * output values to host pins. Each Evaluate drains the JS extCalls queue by reflection, handles
 * the Edit/Save/Load/Run bangs, pushes changed input values into JS, fires their OnChange, and
 * shows any pending alert text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using Cyvalio.Script;
using VVVV.Core.Logging;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using PixelJS.Forms;
using Noesis.Javascript;
using Cyvalio.Script.Utils;
using System.Text.RegularExpressions;
using System.IO;

namespace PixelJS
{
    /// <summary>
    /// AutoEvaluate makes vvvv call Evaluate every frame even when no output is connected; the
    /// extCalls queue and the alert message are only processed there.
    /// </summary>
    [PluginInfo(Name = "PixelJS", Category = "Pixel Tools", Author = "Sam Example", Help = "Javascript for vvvv...", AutoEvaluate=true)]
    public class PixelJS : IPluginEvaluate, IDisposable
    {
        /// <summary>
        /// Directory of this assembly; the js and ext subfolders are resolved against it.
        /// </summary>
        private string asmDir;
        private IPluginHost2 host;
        private CodeEditForm codeForm;
        /// <summary>
        /// The one script context shared by all methods; globals defined by one Run stay alive for
        /// later runs, input updates and external calls.
        /// </summary>
        internal JavascriptContext jsCont;
        /// <summary>
        /// Filled by the host's MEF import; Log and LogEx write through it.
        /// </summary>
        [Import()]
        private ILogger FLogger;

        /// <summary>
        /// Ends with a backslash, so file names are appended directly.
        /// </summary>
        private string jsDir = "";
        /// <summary>
        /// Contents of the three helper scripts, or empty strings when a file is missing, as LoadJS
        /// returns.
        /// </summary>
        private string jsMisc = "";
        private string jsEvents = "";
        private string jsPins = "";

        /// <summary>
        /// Save file for this node's script, built in the constructor from the patch path and node
        /// ID.
        /// </summary>
        private string curFileName;

        /// <summary>
        /// Full source as typed in the editor; this is what gets saved and scanned for pin
        /// declarations.
        /// </summary>
        private string script = "";
        /// <summary>
        /// Part of the script that Run executes: pin declarations are cut off by UpdatePins and
        /// function definitions are later removed by ExecuteFunctions.
        /// </summary>
        private string actScript = "";

        private bool doShowCode = false;

        /// <summary>
        /// Bang inputs are read at slice 0 in Evaluate.
        /// </summary>
        [Input("Edit Code", IsSingle = true, IsBang = true)]
        private Pin<bool> inEditCode;
        [Input("Save", IsSingle = true, IsBang=true)]
        private Pin<bool> inSave;
        [Input("Load", IsSingle = true, IsBang = true)]
        private Pin<bool> inLoad;
        [Input("Run", IsSingle = true, IsBang = true)]
        private Pin<bool> inRun;
        /// <summary>
        /// Has no attribute because the host injects it through the constructor parameter.
        /// </summary>
        private Pin<string> outScript;
        /// <summary>
        /// Receives "OK" or "Error: ..." from Run when the Run pin is banged.
        /// </summary>
        [Output("RunState", IsSingle = true)]
        private Pin<string> outRunState;

        /// <summary>
        /// JSDone is raised only after a run finishes without a JavascriptException; JSRun is
        /// raised before every run attempt.
        /// </summary>
        public event EventHandler JSDone;
        public event EventHandler JSRun;

        /// <summary>
        /// Registered external objects keyed by their attribute name; FindExternal returns a
        /// default entry when a name is absent.
        /// </summary>
        private IList<JSExt> externals = new List<JSExt>();

        /// <summary>
        /// Only declarations with type "number" get a host pin and an entry here (see UpdatePins).
        /// </summary>
        private IList<JSPinOut> outputPins = new List<JSPinOut>();
        private IList<JSPinIn> inputPins = new List<JSPinIn>();

        /// <summary>
        /// Filled by ReadSettings with the editor window geometry; ReadSettings uses Add, so it
        /// needs these keys to be absent.
        /// </summary>
        internal SortedList<string, object> settings = new SortedList<string, object>();

        #region Script Page

        #region Jobs / Events

        /// <summary>
        /// Links a host output pin (Pin, named Name) to the JS global VariableName that holds the
        /// matching PinOut object.
        /// </summary>
        public class JSPinOut
        {
            public IPluginIO Pin;

            public string VariableName;
            public string Name;
            public JSPinDataType Type;
        }
        /// <summary>
        /// Input-side counterpart of JSPinOut, matched the same way by Name.
        /// </summary>
        public class JSPinIn
        {
            public IPluginIO Pin;

            public string VariableName;
            public string Name;
            public JSPinDataType Type;
        }
        /// <summary>
        /// Value type, so a default instance with a null Name is what FindExternal returns for "not
        /// found".
        /// </summary>
        private struct JSExt
        {
            public string Name;
            public Externals.JSExternalBase Obj;
        }
        /// <summary>
        /// Parsed from the second quoted argument of a pin declaration; its enum name ("Number",
        /// "String", "Unknown") is written back into the JS declaration.
        /// </summary>
        public enum JSPinDataType
        {
            Unknown = 0,
            Number = 1,
            String = 2
        }

        #endregion

        /// <summary>
        /// The helper scripts are run before Load, so script code that Load scans and runs can use
        /// what they define.
        /// </summary>
        [ImportingConstructor()]
        public PixelJS(IPluginHost2 pluginHost, [Output("Script", IsSingle = true)] Pin<string> scriptOutPin)
        {
            asmDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
            asmDir = Path.GetDirectoryName(asmDir);

            // Example: an assembly in C:\vvvv\plugins gives C:\vvvv\plugins\js\.
            jsDir = asmDir + "\\js\\";
            jsMisc = LoadJS(jsDir + "misc.js");
            jsEvents = LoadJS(jsDir + "events.js");
            jsPins = LoadJS(jsDir + "pins.js");

            host = pluginHost;

            this.jsCont = new JavascriptContext();

            jsCont.Run(jsMisc);
            jsCont.Run(jsEvents);
            jsCont.Run(jsPins);

            // Example: host path C:\patches\main.v4p and ID 5 give C:\patches\main_JS_5.xml; the
            // host path needs a dot, or LastIndexOf returns -1 and Substring throws.
            this.host.GetHostPath(out curFileName);
            curFileName = Path.GetFullPath(curFileName);
            curFileName = curFileName.Substring(0, curFileName.LastIndexOf('.'));
            curFileName = curFileName + "_JS_" + this.host.GetID().ToString() + ".xml";

            // Must be set before Load, which writes slice 0 of this pin.
            this.outScript = scriptOutPin;

            Load();
        }


        /// <summary>
        /// Frees the script engine and drops the output pin list; jsCont is null afterwards.
        /// </summary>
        public void Dispose()
        {
            this.jsCont.Dispose();
            this.jsCont = null;

            this.outputPins.Clear();
            this.outputPins = null;

        }

        #region JavaScript stuff

        /// <summary>
        /// Public, so scripts can reach it through extCalls with module "PixelJS"; the name is
        /// relative to jsDir, a missing file is ignored, and script errors are shown in a message
        /// box.
        /// </summary>
        public void LoadJSFile(string fileName)
        {
            if (File.Exists(jsDir + fileName))
            {
                string fileData = LoadJS(jsDir + fileName);
                try
                {
                    jsCont.Run(fileData);
                } catch (JavascriptException jex)
                {
                    System.Windows.Forms.MessageBox.Show("Error: " + jex.Message);
                }
            }
        }


        /// <summary>
        /// Public for the same reflection path from extCalls; LogEx passes the level straight to
        /// the imported logger.
        /// </summary>
        public void Log(string msg)
        {
            this.LogEx(LogType.Message, msg);
        }
        public void LogEx(LogType lType, string msg)
        {
            this.FLogger.Log(lType, msg);

        }

        /// <summary>
        /// Calls a user-defined OnInit only when one exists, and clears the extCalls queue first so
        /// calls queued before it are dropped.
        /// </summary>
        public void JSInit()
        {
            // typeof yields a string even for undefined names, so checking an absent OnInit cannot
            // throw.
            string ftype = MSNull.StringFromDBNull(jsCont.Run("typeof OnInit"));

            if (ftype == "function")
            {
                try
                {
                    jsCont.Run("extCalls = [];");
                    jsCont.Run("OnInit()");
                }
                catch (JavascriptException jex)
                {
                    // Script errors open the editor at the failing line instead of propagating.
                    OpenCodeWithError(jex.Line, jex.Message);
                }
            }
        }

        /// <summary>
        /// Shows the editor with an error marker, reusing an open form or creating one the same way
        /// Evaluate does for the Edit Code pin.
        /// </summary>
        private void OpenCodeWithError(int errorLine, string text)
        {
            if (codeForm != null)
            {
                codeForm.Visible = true;

                codeForm.Activate();

                codeForm.msgLabel.Text = text;
                codeForm.scriptEdit.SetErrorLine(errorLine - 1, text);
            }
            else
            {
                // The vvvv main window becomes the owner, so the editor stays above it.
                IntPtr hWndMainWindow = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                codeForm = new CodeEditForm(this);
                // The close handler is where edited text is taken back, saved and rerun.
                codeForm.FormClosed += new FormClosedEventHandler(codeForm_FormClosed);

                codeForm.scriptEdit.Text = script;

                // Every pin variable name is handed to the editor.
                foreach (JSPinOut pin in outputPins)
                {
                    codeForm.scriptEdit.AddObjectName(pin.VariableName);
                }
                foreach (JSPinIn pin in inputPins)
                {
                    codeForm.scriptEdit.AddObjectName(pin.VariableName);
                }

                codeForm.msgLabel.Text = text;
                codeForm.scriptEdit.SetErrorLine(errorLine - 1, text);

                codeForm.Show(NativeWindow.FromHandle(hWndMainWindow));
            }
        }
        /// <summary>
        /// Copies values from JS PinOut objects to host pins, but only for pins whose isModified
        /// flag the script has set.
        /// </summary>
        private void UpdateModifiedPins()
        {
            foreach (JSPinOut pin in outputPins)
            {
                object pinMod = jsCont.Run(pin.VariableName + ".isModified");
                if (pinMod != null)
                {
                    if (MSNull.BoolFromDBNull(pinMod))
                    {
                        // The flag is cleared before the values are read, so the next pass copies
                        // only after the script marks the pin again.
                        jsCont.Run(pin.VariableName + ".isModified = false");
                        object pinValues = jsCont.Run(pin.VariableName + ".values");

                        // Anything other than an array, such as undefined or a single number, is
                        // skipped and the host pin keeps its old slices.
                        if (pinValues is object[])
                        {
                            switch (pin.Type)
                            {
                                case PixelJS.JSPinDataType.Number:
                                case PixelJS.JSPinDataType.String:
                                    ((IValueOut)pin.Pin).SliceCount = ((object[])pinValues).Length;            
                                    break;
                            }

                            int idx = 0;
                            foreach (object val in (object[])pinValues)
                            {
                                JSPinDataType valDataType = pin.Type;
                                switch (valDataType)
                                {
                                    case JSPinDataType.Number:
                                        ((IValueOut)pin.Pin).SetValue(idx, Convert.ToDouble(val));
                                        break;
                                }
                                idx++;
                            }  
                        }
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Reads the whole file as text, or returns an empty string when it is missing.
        /// </summary>
        private string LoadJS(string fileName)
        {
            string theScr = "";
            if (File.Exists(fileName))
            {
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                // The reader decodes UTF-8, so the byte length is an upper bound on the character
                // count and the whole file is read.
                theScr = new string(br.ReadChars((int)fs.Length));
                fs.Close();
                fs.Dispose();
            }
            return theScr;
        }

        #region Script Exec


        /// <summary>
        /// Moves function definitions out of actScript and runs each one on its own before Run
        /// executes the remaining statements, so top-level code can call functions defined further
        /// down.
        /// </summary>
        private void ExecuteFunctions()
        {
            string theScr = this.actScript;

            //---------------------------------------------------
            //Skip Text Blocks
            Regex tbr = new Regex(@"(\""[^\""]*\"")|(\'[^\']*\')");
            MatchCollection mc = tbr.Matches(theScr);
            foreach (Match m in mc)
            {
                string scrMatch = m.Groups[0].Value;

                // Braces and semicolons inside string literals are masked so the block and
                // function scans ignore them, e.g. "a{b" becomes "aþb"; each replacement has the
                // same length, so match indexes from the single Matches call stay valid.
                scrMatch = scrMatch.Replace('{', 'þ').Replace('}', 'ÿ').Replace(';', 'ý');
                theScr = theScr.Substring(0, m.Groups[0].Index) + scrMatch + theScr.Substring(m.Groups[0].Index + m.Groups[0].Length);
            }

            //---------------------------------------------------
            //Skip Blocks
            List<string> blocks = new List<string>();
            // Depth counter, start of the current top-level block, and the search position shared
            // by both loops.
            int curBlockOpen = 0;
            int blockStartIdx = -1;
            int idx = 0;
            int blockEndIdx = -1;
            int sblStartIdx = -1;
            bool doChk = false;
            do
            {
                doChk = true;
                do
                {
                    sblStartIdx = theScr.IndexOf('{', idx);
                    blockEndIdx = theScr.IndexOf('}', idx);

                    // Whichever brace comes first after idx is counted: an opening one raises the
                    // depth, a closing one lowers it; the inner loop ends when the depth is back
                    // to zero.
                    if ((sblStartIdx < blockEndIdx) && (sblStartIdx > 0))
                    {
                        if (blockStartIdx == -1)
                        {
                            blockStartIdx = sblStartIdx;
                        }
                        curBlockOpen++;
                        idx = sblStartIdx + 1;
                    }
                    else
                    {
                        curBlockOpen--;
                        idx = blockEndIdx + 1;
                    }

                } while (curBlockOpen > 0);

                if (blockStartIdx >= 0)
                {
                    // The whole block including nested braces is replaced by a numbered marker;
                    // with "function f(){a;}x;" the block "{a;}" becomes "<!#-FNSCR1-#$!>",
                    // numbered from 1 by list position.
                    blocks.Add(theScr.Substring(blockStartIdx, idx - blockStartIdx));
                    int newBlockLength = idx - blockStartIdx;
                    string blockCommitStr = "<!#-FNSCR" + blocks.Count.ToString() + "-#$!>";
                    theScr = theScr.Substring(0, blockStartIdx) + blockCommitStr + theScr.Substring(idx);
                    idx -= (newBlockLength - 2);
                    idx += blockCommitStr.Length;
                }
                blockStartIdx = -1;

                // The outer loop stops once no opening brace, or no closing brace, is left after
                // the current position.
                if (sblStartIdx < 0 || blockEndIdx < 0)
                {
                    doChk = false;
                }
            } while (doChk);

            //---------------------------------------------------
            //Get Functions
            List<string> funcs = new List<string>();
            // Matches a line with the word function followed by a block marker and an optional
            // semicolon, such as "function f()<!#-FNSCR1-#$!>".
            tbr = new Regex(@"(\w*.*)?(\w+\s{0,}\=?\s{0,})?(?=function)\w+.*<\!\#\-FNSCR\d+\-\#\$\!\>[^\;]?\;?");
            do
            {
                Match m = tbr.Match(theScr);
                if (m.Groups.Count >= 2)
                {
                    string scrMatch = m.Groups[0].Value;

                    int fnsStartIdx = scrMatch.IndexOf("<!#-FNSCR");
                    // Reads the number between the nine-character marker prefix and its suffix;
                    // "<!#-FNSCR1-#$!>" gives index 0 into blocks.
                    int blockNum = Convert.ToInt32(scrMatch.Substring((fnsStartIdx + 9), scrMatch.IndexOf("-#$!>") - fnsStartIdx - 9)) - 1;

                    // Putting the stored block back restores the full body, including nested
                    // braces.
                    string ffunc = scrMatch.Replace("<!#-FNSCR" + (blockNum + 1).ToString() + "-#$!>", blocks[blockNum]);

                    Regex ftbr = new Regex(@"(\""[^\""]*\"")|(\'[^\']*\')");
                    MatchCollection fmc = ftbr.Matches(ffunc);
                    foreach (Match fm in fmc)
                    {
                        string fscrMatch = fm.Groups[0].Value;

                        // Inside the rebuilt function, only string literals are unmasked, so its
                        // text is valid script again.
                        fscrMatch = fscrMatch.Replace('þ', '{').Replace('ÿ', '}').Replace('ý', ';');
                        ffunc = ffunc.Substring(0, fm.Groups[0].Index) + fscrMatch + ffunc.Substring(fm.Groups[0].Index + fm.Groups[0].Length);
                    }

                    funcs.Add(ffunc);

                    // The matched definition is cut out of theScr so it is not run a second time
                    // as part of actScript.
                    int funcScrLength = m.Groups[0].Index + m.Groups[0].Length;
                    theScr = theScr.Substring(0, m.Groups[0].Index) + theScr.Substring(funcScrLength);
                }

            } while (tbr.Match(theScr).Groups.Count >= 2);

            // Blocks outside any function (if, loops, object literals) go back in place of their markers.
            for (int i = 0; i < blocks.Count; i++)
                theScr = theScr.Replace("<!#-FNSCR" + (i + 1).ToString() + "-#$!>", blocks[i]);

            //---------------------------------------------------
            //Restore Text Blocks
            tbr = new Regex(@"(\""[^\""]*\"")|(\'[^\']*\')");
            // Unmasks the string literals in what is left, undoing the masking from the first
            // step.
            mc = tbr.Matches(theScr);
            foreach (Match m in mc)
            {
                string scrMatch = m.Groups[0].Value;

                scrMatch = scrMatch.Replace('þ', '{').Replace('ÿ', '}').Replace('ý', ';');
                theScr = theScr.Substring(0, m.Groups[0].Index) + scrMatch + theScr.Substring(m.Groups[0].Index + m.Groups[0].Length);
            }

            //------------------------------------------
            //Run JS
            foreach (string fn in funcs)
            {
                // Each definition is run separately before actScript, which defines the function
                // globally in the context.
                jsCont.Run(fn);
            }

            // Later calls start from this stripped text, so a definition is hoisted only once per
            // UpdatePins.
            actScript = theScr;

        }

        /// <summary>
        /// Rescans pins, publishes the script on slice 0 and calls OnInit; it does not run the
        /// script body.
        /// </summary>
        internal void SetScript(string scr)
        {
            this.script = scr;
            this.UpdatePins();
            this.outScript[0] = scr;
            this.JSInit();
        }

        /// <summary>
        /// Returns "OK" or "Error: " plus the engine message; only JavascriptException is caught
        /// here, and on such an error JSDone is not raised.
        /// </summary>
        internal string Run()
        {
            string ret = "OK";

            OnRun();
            try
            {

                this.ExecuteFunctions();
                jsCont.Run(actScript);

                // Output pins are copied only after the whole body has run, so the last values the
                // script set win.
                this.UpdateModifiedPins();

                OnDone();

            }
            catch (JavascriptException jex)
            {
                ret = "Error: " + jex.Message;
                OpenCodeWithError(jex.Line, jex.Message);
            }

            return ret;
        }

        #endregion

        #region Save / Load

        /// <summary>
        /// Writes the script as raw UTF-8 characters with no length prefix, replacing any earlier
        /// file; Load reads it back by file length.
        /// </summary>
        private void Save()
        {
            FileStream fs = new FileStream(curFileName, FileMode.Create, FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fs);

            bw.Write(script.ToCharArray());

            fs.Close();
            fs.Dispose();

        }
        /// <summary>
        /// A missing file keeps the current script, but pins are still rescanned and the script is
        /// run; OnInit is called after the body has run.
        /// </summary>
        private void Load()
        {
            if (File.Exists(curFileName))
            {
                FileStream fs = new FileStream(curFileName, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);

                script = new string(br.ReadChars((int)fs.Length));

                this.outScript[0] = this.script;

                fs.Close();
                fs.Dispose();
            }

            this.UpdatePins();
            this.Run();
            this.JSInit();
        }

        #endregion

        #region Code Interpretations / Discovery

        /// <summary>
        /// Returns the contents of quoted arguments made only of word characters and spaces,
        /// trimmed; "'Out', 'number'" gives Out and number, while "'my-pin'" yields nothing.
        /// </summary>
        private IList<string> GetParamStrings(string paramsStr)
        {
            IList<string> res = new List<string>();
            Regex tbr = new Regex(@"(\""[\w\s]*\"")|(\'[\w\s]*\')");
            MatchCollection mc = tbr.Matches(paramsStr);
            foreach (Match m in mc)
            {
                if (m.Groups.Count == 3)
                {
                    if (m.Groups[0].Value.Length > 0)
                    {
                        string tmpParam = m.Groups[0].Value;
                        tmpParam = tmpParam.Substring(1, tmpParam.Length - 2).Trim();
                        res.Add(tmpParam);
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Case-insensitive, so "Number" and "NUMBER" both map to Number; anything else is Unknown.
        /// </summary>
        private JSPinDataType GetPinDataTypeFromString(string val)
        {
            switch (val.ToLower())
            {
                case "number":
                    return PixelJS.JSPinDataType.Number;
                case "string":
                    return PixelJS.JSPinDataType.String;
                default:
                    return PixelJS.JSPinDataType.Unknown;
            }
        }


        /// <summary>
        /// Finds declarations like "var out1 = new PinOut('Out', 'number');", where group 3 is the
        /// variable and group 4 the argument text, and reruns each one in the context with the
        /// parsed name and enum type name.
        /// </summary>
        private IList<JSPinOut> GetOutputPins()
        {
            IList<JSPinOut> res = new List<JSPinOut>();
            Regex tbr = new Regex(@"(^|\;|(var))\s{0,}(\w*)[\s^\;]*\=[\s^a-zA-Z]*new\s+PinOut\(([^\)]*)\)[\s^\;]*\;");
            MatchCollection mc = tbr.Matches(script);
            string tmpRet = "";
            int startIdx = 0;
            foreach (Match m in mc)
            {
                if (m.Groups.Count == 5)
                {
                    tmpRet = script.Substring(startIdx, m.Groups[0].Index - startIdx);
                    startIdx = m.Groups[0].Index + m.Groups[0].Length;

                    JSPinOut tmpPin = new JSPinOut();
                    tmpPin.VariableName = m.Groups[3].Value;
                    IList<string> paramList = GetParamStrings(m.Groups[4].Value);
                    // Declarations with fewer than two quoted arguments are skipped and get no JS
                    // object from this scan.
                    if (paramList.Count >= 2)
                    {
                        tmpPin.Name = paramList[0];
                        tmpPin.Type = GetPinDataTypeFromString(paramList[1]);

                        this.jsCont.Run("var " + tmpPin.VariableName + " = new PinOut('" + tmpPin.Name + "', '" + tmpPin.Type + "');");

                        res.Add(tmpPin);
                    }
                }
            }

            // actScript becomes only the text after the last matched declaration; with no match it
            // is the whole script, unless the script is one character or shorter.
            if (startIdx < script.Length - 1)
            {
                tmpRet = script.Substring(startIdx);
            }

            actScript = tmpRet;

            return res;

        }
        /// <summary>
        /// Same scan for PinIn declarations; UpdatePins calls it after GetOutputPins and both read
        /// script, so the actScript set here is the one that remains.
        /// </summary>
        private IList<JSPinIn> GetInputPins()
        {
            IList<JSPinIn> res = new List<JSPinIn>();
            Regex tbr = new Regex(@"(^|\;|(var))\s{0,}(\w*)[\s^\;]*\=[\s^a-zA-Z]*new\s+PinIn\(([^\)]*)\)[\s^\;]*\;");
            MatchCollection mc = tbr.Matches(script);
            string tmpRet = "";
            int startIdx = 0;
            foreach (Match m in mc)
            {
                if (m.Groups.Count == 5)
                {
                    tmpRet = script.Substring(startIdx, m.Groups[0].Index - startIdx);
                    startIdx = m.Groups[0].Index + m.Groups[0].Length;

                    JSPinIn tmpPin = new JSPinIn();
                    tmpPin.VariableName = m.Groups[3].Value;
                    IList<string> paramList = GetParamStrings(m.Groups[4].Value);
                    if (paramList.Count >= 2)
                    {
                        tmpPin.Name = paramList[0];
                        tmpPin.Type = GetPinDataTypeFromString(paramList[1]);

                        this.jsCont.Run("var " + tmpPin.VariableName + " = new PinIn('" + tmpPin.Name + "', '" + tmpPin.Type + "');");
                        res.Add(tmpPin);
                    }
                }
            }

            if (startIdx < script.Length - 1)
            {
                tmpRet = script.Substring(startIdx);
            }

            actScript = tmpRet;

            return res;

        }

        #endregion

        #region Pin Operations

        /// <summary>
        /// Linear search by host pin name; returns null when absent.
        /// </summary>
        private JSPinOut FindOutputPin(string name)
        {
            foreach (JSPinOut pin in outputPins)
            {
                if (pin.Name == name) return pin;
            }
            return null;
        }
        private JSPinIn FindInputPin(string name)
        {
            foreach (JSPinIn pin in inputPins)
            {
                if (pin.Name == name) return pin;
            }
            return null;
        }


        /// <summary>
        /// Syncs host pins with the declarations in the script by pin Name: new number pins are
        /// created, matched ones keep their existing entry and host pin, and ones no longer
        /// declared are removed.
        /// </summary>
        private void UpdatePins()
        {
            //UPDATE OUTPUT PINS
            IList<JSPinOut> nList = GetOutputPins();
            IList<JSPinOut> delList = new List<JSPinOut>();

            // Every current pin starts out as a deletion candidate and is taken off the list once
            // the new scan still declares it.
            foreach (JSPinOut rpin in outputPins) delList.Add(rpin);

            foreach (JSPinOut npin in nList)
            {
                JSPinOut fPin = FindOutputPin(npin.Name);
                if (fPin == null)
                {
                    if (npin.Type == JSPinDataType.Number)
                    {
                        IValueOut plo;
                        // A one-dimensional value pin with dynamic slice count, visible in the
                        // patch.
                        this.host.CreateValueOutput(npin.Name, 1, new string[] { }, TSliceMode.Dynamic, TPinVisibility.True, out plo);
                        npin.Pin = plo;
                        outputPins.Add(npin);
                    }
                }
                else
                {
                    delList.Remove(fPin);
                }
            }

            foreach (JSPinOut rpin in delList)
            {
                this.host.DeletePin(rpin.Pin);
                outputPins.Remove(rpin);
                // The JS variable is set to null so script code no longer sees the removed pin
                // object.
                this.jsCont.Run(rpin.VariableName + " = null;");
            }

            //UPDATE INPUT PINS
            IList<JSPinIn> nList2 = GetInputPins();
            IList<JSPinIn> delList2 = new List<JSPinIn>();

            foreach (JSPinIn rpin in inputPins) delList2.Add(rpin);

            foreach (JSPinIn npin in nList2)
            {
                JSPinIn fPin = FindInputPin(npin.Name);
                if (fPin == null)
                {
                    if (npin.Type == JSPinDataType.Number)
                    {
                        IValueIn plo;
                        this.host.CreateValueInput(npin.Name, 1, new string[] { }, TSliceMode.Dynamic, TPinVisibility.True, out plo);
                        npin.Pin = plo;
                        inputPins.Add(npin);
                    }
                }
                else
                {
                    delList2.Remove(fPin);
                }
            }

            foreach (JSPinIn rpin in delList2)
            {
                this.host.DeletePin(rpin.Pin);
                inputPins.Remove(rpin);
                this.jsCont.Run(rpin.VariableName + " = null;");
            }
        }

        #endregion

        #region External Libraries

        /// <summary>
        /// Public, so scripts can request it through extCalls; the file is resolved in the ext
        /// folder, and a missing file is ignored.
        /// </summary>
        public void LoadExternalLib(string fileName)
        {
            string asmPath = asmDir + "\\ext\\" + fileName;
            if (File.Exists(asmPath))
            {
                System.Reflection.Assembly extAssem = System.Reflection.Assembly.LoadFile(asmPath);
                this.RegisterExtAssembly(extAssem);
            }
        }

        /// <summary>
        /// Registers each subclass of JSExternalBase that carries a JSExternal attribute and has a
        /// constructor taking this node; a name already registered keeps its first object.
        /// </summary>
        private void RegisterExtAssembly(System.Reflection.Assembly extAssem)
        {
            Type[] types = extAssem.GetTypes();
            foreach (Type type in types)
            {
                if (type.IsSubclassOf(typeof(global::PixelJS.Externals.JSExternalBase)))
                {
                    object[] attribs = type.GetCustomAttributes(typeof(global::PixelJS.Externals.JSExternal), true);
                    if (attribs.Length > 0)
                    {
                        global::PixelJS.Externals.JSExternal jsAttrib = (global::PixelJS.Externals.JSExternal)attribs[0];
                        JSExt fExt = this.FindExternal(jsAttrib.Name);

                        if (fExt.Name == null)
                        {
                            System.Reflection.ConstructorInfo constr = type.GetConstructor(new Type[] { typeof(PixelJS) });
                            if (constr != null)
                            {
                                Externals.JSExternalBase tmpExt = (global::PixelJS.Externals.JSExternalBase)constr.Invoke(new object[] { this });
                                JSExt tmpJSExt = new JSExt();
                                tmpJSExt.Name = jsAttrib.Name;
                                tmpJSExt.Obj = tmpExt;
                                this.externals.Add(tmpJSExt);

                                // The new object is listed before RegisterExtJS runs, so
                                // FindExternal can already resolve its name.
                                tmpExt.RegisterExtJS();
                            }
                        }
                    }
                }
            }

        }
        private JSExt FindExternal(string Name)
        {
            foreach (JSExt ext in this.externals)
            {
                if (ext.Name == Name) return ext;
            }
            return new JSExt();
        }

        #endregion

        #region IPluginEvaluate Members

        /// <summary>
        /// Drains queued external calls, handles bang pins, pushes changed inputs into JS and shows
        /// alerts, in that order each frame.
        /// </summary>
        public void Evaluate(int SpreadMax)
        {
            //Process external calls
            object[] exCalls = (object[])jsCont.GetParameter("extCalls");

            if (exCalls.Length > 0)
            {
                foreach (object extCall in exCalls)
                {
                    // Each queued call is read as a dictionary with ID, Module, Name and
                    // Parameters entries.
                    int ID = MSNull.IntFromDBNull(((IDictionary)extCall)["ID"]);
                    string module = MSNull.StringFromDBNull(((IDictionary)extCall)["Module"]);
                    string func = MSNull.StringFromDBNull(((IDictionary)extCall)["Name"]);
                    object param = ((IDictionary)extCall)["Parameters"];
                    // A single non-array argument is wrapped, so Parameters "a.js" becomes one
                    // argument; an array is spread as separate arguments.
                    if (!(param is object[]))
                    {
                        param = new object[1] { param };
                    }

                    // Module "PixelJS" targets a public method of this class by name, such as
                    // LoadJSFile or LoadExternalLib; other modules go to a registered external.
                    if (module == "PixelJS")
                    {
                        System.Reflection.MethodInfo fun = this.GetType().GetMethod(func);
                        if (fun != null)
                        {
                            fun.Invoke(this, (object[])param);
                        }
                    }
                    else
                    {
                        JSExt ext = FindExternal(module);
                        if (ext.Name != null && ext.Name.Length > 0)
                        {
                            System.Reflection.MethodInfo fun = ext.Obj.GetType().GetMethod(func);
                            if (fun != null)
                            {
                                fun.Invoke(ext.Obj, (object[])param);
                            }
                        }
                    }

                    // Each handled entry is removed from the JS queue by its ID, whether or not a
                    // matching method was found.
                    jsCont.Run("RemoveExternalCall(" + ID.ToString() + ")");

                }
            }


            // Opens or raises the editor without an error marker, set up the same way as in
            // OpenCodeWithError.
            if (this.inEditCode[0])
            {
                if (codeForm != null)
                {
                    codeForm.Visible = true;

                    codeForm.Activate();
                }
                else 
                {
                    IntPtr hWndMainWindow = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                    codeForm = new CodeEditForm(this);
                    codeForm.FormClosed += new FormClosedEventHandler(codeForm_FormClosed);

                    codeForm.scriptEdit.Text = script;

                    foreach (JSPinOut pin in outputPins)
                    {
                        codeForm.scriptEdit.AddObjectName(pin.VariableName);
                    }
                    foreach (JSPinIn pin in inputPins)
                    {
                        codeForm.scriptEdit.AddObjectName(pin.VariableName);
                    }

                    codeForm.Show(NativeWindow.FromHandle(hWndMainWindow));
                }
            }

            // When several bangs arrive in one frame, save runs before load and load before run.
            if (this.inSave [0]) this.Save();
            if (this.inLoad [0]) this.Load();
            if (this.inRun [0]) { this.outRunState[0] = this.Run(); }

            bool foundChanged = false;
            foreach (JSPinIn ipin in this.inputPins)
            {
                // Only inputs created by UpdatePins are here, and those are all value pins, so the
                // cast holds.
                IValueIn pin = (IValueIn)ipin.Pin;
                if (pin.PinIsChanged)
                {
                    foundChanged = true;
                    switch (ipin.Type)
                    {
                        case JSPinDataType.Number:
                            {
                                try
                                {
                                    string codeRun = ipin.VariableName + ".SetSliceCount(" + pin.SliceCount.ToString() + ")";
                                    jsCont.Run(codeRun);
                                    string tmpMulParams = "[";
                                    for (int i = 0; i < pin.SliceCount; i++)
                                    {
                                        double val;
                                        pin.GetValue(i, out val);
                                        // The replacement keeps the array literal valid on
                                        // comma-decimal locales: 1.5 rendered as "1,5" is written
                                        // as 1.5.
                                        tmpMulParams += val.ToString() .Replace(',','.');
                                        tmpMulParams += ",";
                                    }
                                    // With zero slices no comma is added and the literal is "[]".
                                    if (tmpMulParams.EndsWith(","))
                                    {
                                        tmpMulParams = tmpMulParams.Substring(0, tmpMulParams.Length - 1);
                                    }
                                    tmpMulParams += "]";

                                    codeRun = ipin.VariableName + ".values = " + tmpMulParams;
                                    jsCont.Run(codeRun);
                                    // OnChange runs after the new values and slice count are set,
                                    // so handlers read current data.
                                    codeRun = ipin.VariableName + ".OnChange.Invoke()";
                                    jsCont.Run(codeRun);
                                }
                                catch (JavascriptException jex)
                                {
                                    OpenCodeWithError(jex.Line, jex.Message);
                                }
                            }
                            break;

                    }
                }

            }

            if (foundChanged)
            {
                // Outputs that the OnChange handlers modified are copied to the host in the same
                // frame.
                UpdateModifiedPins();
            }

            string alertMsg = MSNull.StringFromDBNull(jsCont.Run("pxDoAlertMsg"));

            if (alertMsg.Length > 0)
            {
                // The global is cleared before the modal box opens, so the same message is not
                // shown again next frame.
                jsCont.Run("pxDoAlertMsg = ''");
                System.Windows.Forms.MessageBox.Show(alertMsg);
            }


        }

        #endregion

        /// <summary>
        /// On OK the edited text is saved, OnInit runs, pins are rescanned and the script is run;
        /// the form is then disposed and OnInit runs again, so it runs twice after an OK close.
        /// </summary>
        private void codeForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (codeForm.DialogResult == DialogResult.OK)
            {
                this.script = codeForm.scriptEdit.Text;
                this.outScript[1] = this.script;
                Save();

                this.JSInit();

                this.UpdatePins();

                Run();
            }

            codeForm.Dispose();
            codeForm = null;

            this.JSInit();
        }

        #region On Done / Before Run

        private void OnDone()
        {
            // Raised only when a handler is attached.
            if (JSDone != null) JSDone(this, EventArgs.Empty);
        }

        private void OnRun()
        {
            if (JSRun != null) JSRun(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Stores editor bounds in a per-user registry key only when the window is in Normal state,
        /// so maximized or minimized bounds do not replace them; the state itself is always stored
        /// by name, and the editor form must exist.
        /// </summary>
        internal void SaveSettings()
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Pixel Design\PixelJS", Microsoft.Win32.RegistryKeyPermissionCheck.Default);

            if (this.codeForm.WindowState == FormWindowState.Normal)
            {
                key.SetValue("CF_Left", this.codeForm.Left, Microsoft.Win32.RegistryValueKind.DWord);
                key.SetValue("CF_Top", this.codeForm.Top, Microsoft.Win32.RegistryValueKind.DWord);
                key.SetValue("CF_Width", this.codeForm.Width, Microsoft.Win32.RegistryValueKind.DWord);
                key.SetValue("CF_Height", this.codeForm.Height, Microsoft.Win32.RegistryValueKind.DWord);
            }
            key.SetValue("CF_WS", this.codeForm.WindowState.ToString());
        }

        internal void ReadSettings()
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Pixel Design\PixelJS", Microsoft.Win32.RegistryKeyPermissionCheck.Default);

            // The state is stored by enum name, so Enum.Parse restores it; it defaults to Normal.
            string tmpWS = key.GetValue("CF_WS", FormWindowState.Normal.ToString()).ToString();
            FormWindowState fwState = (FormWindowState)Enum.Parse(typeof(FormWindowState), tmpWS);

            // Defaults apply when nothing is stored yet: left 100, top 100, width 741, height 669.
            this.settings.Add("CF_Left", Convert.ToInt32(key.GetValue("CF_Left", 100)));
            this.settings.Add("CF_Top", Convert.ToInt32(key.GetValue("CF_Top", 100)));
            this.settings.Add("CF_Width", Convert.ToInt32(key.GetValue("CF_Width", 741)));
            this.settings.Add("CF_Height", Convert.ToInt32(key.GetValue("CF_Height", 669)));
            this.settings.Add("CF_WS", fwState);
        }

        #endregion

    }
}
