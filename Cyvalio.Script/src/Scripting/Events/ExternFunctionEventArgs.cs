/*
 * Carries an extern function's name and argument array as read-only properties; the array is kept
 * as passed, so holders share it.
 */
namespace Cyvalio.Script.Scripting.Events
{
    public class ExternFunctionEventArgs
    {
        private string pFuncName;
        private object[] pParams;

        public ExternFunctionEventArgs(string functionName, object[] parameters)
        {
            pFuncName = functionName;
            pParams = parameters;
        }

        public string FunctionName { get { return pFuncName; } }
        public object[] Parameters { get { return pParams; } }
    }
}
