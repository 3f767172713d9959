using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Cyvalio.Script.Scripting.Events;
using Cyvalio.Script.Scripting.Extern;

namespace Cyvalio.Script.Scripting
{
    /// <summary>
    /// Single Script
    /// </summary>
    public class Script
    {
        /// <summary>
        /// culture info
        /// </summary>
        public CultureInfo cultureInfo;


        /// <summary>
        /// script text
        /// </summary>
        public string script;
        /// <summary>
        /// RootFunctionOptions of Script
        /// </summary>
        public FunctionElement mainFunction;



        private bool pCompiled = false;
        /// <summary>
        /// Keyed by function name; SortedList.Add throws on a duplicate name, so each name can be
        /// registered only once.
        /// </summary>
        private SortedList pExternFuncHandlers = new
            SortedList();
        


        /// <summary>
        /// Constructor
        /// </summary>
        public Script()
        {
            // Fixed culture, so number formatting does not depend on the machine's locale.
            cultureInfo = CultureInfo.GetCultureInfo("en-US");
            mainFunction = new FunctionElement(this);
            mainFunction.name = "ScriptMain";
        }
        /// <summary>
        /// Get the registered external functions
        /// </summary>
        /// <returns>external function handlers</returns>
        public ExternFunctionHandler[] GetExternFunctionHandlers()
        {
            // Handlers come back in name order, the order in which the SortedList keeps them.
            ExternFunctionHandler[] handlers = new
                ExternFunctionHandler[this.pExternFuncHandlers.Count];
            for (int i = 0; i < handlers.Length; i++)
            {
                handlers[i] = (ExternFunctionHandler)
                    pExternFuncHandlers.GetByIndex(i);
            }
            return handlers;
        }
        /// <summary>
        /// get external function by definition
        /// </summary>
        /// <param name="fname">function name</param>
        /// <param name="pars">parameters</param>
        /// <returns>function handler</returns>
        public ExternFunctionHandler GetExternFunction(string fname,
            object[] pars)
        {
            if (pExternFuncHandlers.ContainsKey(fname))
            {
                ExternFunctionHandler exfh = (ExternFunctionHandler)
                    pExternFuncHandlers[fname];
                // A count mismatch throws through OnCompileError, so the return below is only
                // reached when the counts agree.
                if (exfh.parInfos.Length != pars.Length)
                {
                    this.OnCompileError(fname,
                        "External function has wrong number of parameters!");
                }
                return exfh;
            }
            else
                return null;
        }
        /// <summary>
        /// Register a handler for an external function
        /// </summary>
        /// <param name="exfHand">handler</param>
        public void AddExternFunctionHandler(ExternFunctionHandler exfHand)
        {
            // Throws if the name is already registered or if functionName is null.
            pExternFuncHandlers.Add(exfHand.functionName, exfHand);
        }
        /// <summary>
        /// start parsing and do pre-processing
        /// </summary>
        /// <param name="scriptText">script text</param>
        /// <returns>success</returns>
        public bool Compile(string scriptText)
        {
            // Reset first, so a failed parse leaves the script not compiled and without the
            // previous variables.
            this.pCompiled = false;
            this.mainFunction.variables.Clear();
            // Newlines are added at both ends so the first and last lines are bounded by newlines.
            this.script = "\n" + scriptText + "\n";
            if (!mainFunction.Parse(script))
                return false;
            this.pCompiled = true;
            return true;
        }
        /// <summary>
        /// execute the script
        /// </summary>
        public void Run()
        {
            // Runs without checking pCompiled.
            this.mainFunction.Execute();
        }

        /// <summary>
        /// Raised by the script before an extern functionh is called
        /// </summary>
        public event ExternFunctionEventHandler ExternFunctionCall;
        /// <summary>
        /// helper method to raise the event
        /// </summary>
        /// <param name="functionName">name of extern function</param>
        /// <param name="parameters">function parameters</param>
        protected string OnExternFunctionCall(string functionName,
            object[] parameters)
        {
            // With no subscriber, the result is an empty string.
            if (ExternFunctionCall != null)
                return ExternFunctionCall(this, new
                    ExternFunctionEventArgs(functionName, parameters));
            return "";
        }

        /// <summary>
        /// throws an exception with an encoded script element
        /// </summary>
        /// <param name="failElement">element with problem</param>
        /// <param name="message">message</param>
        protected internal void OnCompileError(string
            failElement, string message)
        {
            // Compile errors are always thrown; callers that return false after calling this never
            // get there.
            throw new Exception(
                "Script compilation failed!\nElement: " +
                failElement + "\n" + message);
        }
        /// <summary>
        /// throws an exception with an encoded script element
        /// </summary>
        /// <param name="failElement">element with problem</param>
        /// <param name="message">message</param>
        protected internal void OnCompileError(ScriptElement failElement,
            string message)
        {
            string type = "";
            // A null element is reported as type "None".
            if (failElement != null)
                type = failElement.GetElementType();
            else
            {
                type = "None";
            }
            throw new Exception(
                "Script compilation failed!\nElement: " +
                type + "\n" + message);
        }
    }
}
