/*
 * Compiles and runs a script call of the form ext.name(args). Parse splits the argument text into
 * value or variable elements and asks the owning script for a registered handler of that name.
 * Parse must succeed before Execute, because Execute relies on efHand and parameters. Each Execute
 * evaluates the arguments again, turns them into strings where the handler's parameter is a
 * string, and calls the method through reflection.
 */
using System;
using System.Text.RegularExpressions;
using Cyvalio.Script.Scripting.Extern;

namespace Cyvalio.Script.Scripting
{
    /// <summary>
    /// Extern Function Element
    /// </summary>
    [ScriptElementParseRegEx(@"^ext\.(?<name>[\w]+)\((?<params>.*)\)$")]
    public class ExternFunctionElement : ScriptElement
    {
        /// <summary>
        /// Taken from the regex name group; it is the key used to look up the handler.
        /// </summary>
        internal string functionName;
        internal object[] parameters;

        /// <summary>
        /// Set by Parse from the script's registry; Execute reads the parameter types and target
        /// from it.
        /// </summary>
        internal ExternFunctionHandler efHand;
        /// <summary>
        /// Constructor
        /// </summary>
        public ExternFunctionElement(FunctionElement parentFunction)
            : base(parentFunction)
        {
        }
        /// <summary>
        /// Parse the element
        /// </summary>
        /// <param name="scriptText"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public override bool Parse(string scriptText, Match m)
        {
            this.functionName = m.Groups["name"].ToString();
            string sparams = m.Groups["params"].ToString().Trim();
            if (sparams.Length > 0)
            {
                // Split at each comma that is followed by whole quoted strings only, so a comma
                // inside a string literal stays in that argument.
                string[] parts = Regex.Split(sparams, @",(?=(?:[^'""]*(?:'[^']*'|""[^""]*""))*[^'""]*$)");
                this.parameters = new object[parts.Length];
                int index = 0;
                foreach (string part in parts)
                {
                    // Each argument is parsed on its own against the enclosing function; only
                    // literal values and variables are allowed.
                    ScriptElement el =
                        ScriptElement.Parse(function, part.Trim());
                    if (el is ValueElement || el is VariableElement)
                    {
                        this.parameters[index] = el;
                    }
                    else
                    {
                        // OnCompileError throws, so compilation stops at the first argument that
                        // is neither a value nor a variable.
                        function.script.OnCompileError(this,
                            "External function has some bad parameters!");
                        return false;
                    }
                    index++;
                }
            }
            else
            {
                // Empty parentheses give zero arguments, which GetExternFunction checks against
                // the handler's parameter count.
                this.parameters = new object[0];
            }
            // A null result means the name is not registered; a registered name with a different
            // argument count makes GetExternFunction raise a compile error.
            this.efHand = this.function.script.GetExternFunction(
                this.functionName, this.parameters);
            if (this.efHand == null)
            {
                function.script.OnCompileError(this,
                        "External function not registered!\nCode: " +
                        scriptText);
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// execute the external function
        /// </summary>
        /// <returns></returns>
        public override object Execute()
        {
            object[] newpars = new object[parameters.Length];
            int index = 0;
            foreach (ScriptElement element in parameters)
            {
                object val = element.Execute();
                // A string parameter receives the argument's ToString(), so 3 becomes "3"; any
                // other parameter gets the value as evaluated, and it must fit the parameter type
                // for Invoke.
                if (this.efHand.parInfos[index].type == typeof(string))
                {
                    newpars[index] = val.ToString();
                }
                else
                {
                    newpars[index] = val;
                }
                index++;
            }

            // The method's return value is discarded, and the element yields null.
            this.efHand.mi.Invoke(this.efHand.handObj, newpars);

            return null;
        }
    }
}
