/*
 * Base class for parsed script elements, and the dispatcher that turns a text fragment into one.
 * The static Parse trims the text and returns an existing variable of the parent function when the
 * text is a key of its variables table. Otherwise it tries the regex attributes of
 * VariableElement, ExternFunctionElement, AssignElement, ValueElement and OperatorElement in that
 * order, and the first that matches gets a new instance that parses the text with the match.
 * Subclasses override Parse, Execute, GetElementType and Dispose; the base versions accept any
 * text, return null, report "element" and do nothing.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Cyvalio.Script.Scripting
{
    public class ScriptElement : IDisposable
    {
        protected string scriptText;
        /// <summary>
        /// The function whose variables table the static Parse consults; set once by the
        /// constructor.
        /// </summary>
        protected FunctionElement function;

        public ScriptElement(FunctionElement parentFunction)
        {
            function = parentFunction;
        }

        public virtual void Dispose()
        {
        }

        public virtual string ToString()
        {
            return "ScriptElement";
        }

        public virtual string GetElementType()
        {
            return "element";
        }

        public string Type
        {
            get { return GetElementType(); }
        }

        /// <summary>
        /// The base version accepts any input, so a subclass that doesn't override it always parses
        /// successfully.
        /// </summary>
        public virtual bool Parse(string scriptText, Match m)
        {
            return true;
        }
        /// <summary>
        /// Passing true makes GetCustomAttributes include attributes declared on base classes; both
        /// zero and several matches give null.
        /// </summary>
        public static ScriptElementParseRegExAttribute GetParseAttributeByType(Type elType)
        {
            Object[] parseAtts = elType.GetCustomAttributes(typeof(ScriptElementParseRegExAttribute), true);
            if (parseAtts.Length == 1)
            {
                return (ScriptElementParseRegExAttribute)parseAtts[0];
            }
            return null;
        }

        public static ScriptElement Parse(FunctionElement parentFunction, string scriptText)
        {
            // Only newlines, spaces, carriage returns and tabs are stripped from both ends, so "
            // x\n" looks up "x".
            string strText = scriptText.Trim(new char[] { '\n', ' ', '\r', '\t' });

            // A hit returns the stored instance itself, so every reference to a variable shares
            // one element and nothing new is built.
            if (parentFunction.variables.ContainsKey(strText))
            {
                return (ScriptElement)parentFunction.variables[strText];
            }

            ScriptElementParseRegExAttribute att = GetParseAttributeByType(typeof(VariableElement));
            ScriptElement sc = null;

            // Order matters: text matching several patterns becomes the first type in this chain,
            // and a failed Parse of that type returns null without trying the later ones.
            if (att.ParseTest(strText))
            {
                VariableElement nsc = new VariableElement(parentFunction);
                // att.m is read right after ParseTest on the same attribute, and it is the match
                // this element's Parse receives.
                if (nsc.Parse(strText, att.m))
                {
                    sc = nsc;
                }
                else
                {
                    // The half-built element is disposed before failure is reported.
                    nsc.Dispose();
                    return null;
                }
            }
            else 
            {
                att = GetParseAttributeByType(typeof(ExternFunctionElement));
                if (att.ParseTest(strText))
                {
                    ExternFunctionElement nsc = new ExternFunctionElement(parentFunction);
                    // This branch passes the untrimmed scriptText to Parse, while the test above
                    // used the trimmed strText.
                    if (nsc.Parse(scriptText, att.m))
                    {
                        sc = nsc;
                    }
                    else
                    {
                        nsc.Dispose();
                        return null;
                    }
                }
                else
                {

                    att = GetParseAttributeByType(typeof(AssignElement));
                    if (att.ParseTest(strText))
                    {
                        AssignElement nsc = new AssignElement(parentFunction);
                        if (nsc.Parse(strText, att.m))
                        {
                            sc = nsc;
                        }
                        else
                        {
                            nsc.Dispose();
                            return null;
                        }
                    }
                    else
                    {
                        att = GetParseAttributeByType(typeof(ValueElement));
                        if (att.ParseTest(strText))
                        {
                            ValueElement nsc = new ValueElement(parentFunction);
                            if (nsc.Parse(strText, att.m))
                            {
                                sc = nsc;
                            }
                            else
                            {
                                nsc.Dispose();
                                return null;
                            }
                        }
                        else
                        {
                            if (sc == null)
                            {
                                att = GetParseAttributeByType(typeof(OperatorElement));
                                if (att.ParseTest(strText))
                                {
                                    OperatorElement nsc = new OperatorElement(parentFunction);
                                    if (nsc.Parse(strText, att.m))
                                    {
                                        sc = nsc;
                                    }
                                    else
                                    {
                                        nsc.Dispose();
                                        return null;
                                    }
                                }
                            }

                        }
                    }
                }
            }

            // Null here means no pattern matched; failed parses have already returned null above.
            return sc;
        }

        /// <summary>
        /// Base elements evaluate to null.
        /// </summary>
        public virtual object Execute()
        {
            return null;
        }

    }
}
