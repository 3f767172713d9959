using System.Reflection;

namespace Cyvalio.Script.Scripting.Extern
{
    /// <summary>
    /// External Function Handler
    /// </summary>
    public class ExternFunctionHandler
    {
        internal MethodInfo mi;
        internal object handObj;
        /// <summary>
        /// name of script function
        /// </summary>
        public string functionName;
        /// <summary>
        /// function parameter infos
        /// </summary>
        public ScriptFunctionParameterInfo[] parInfos;

        /// <summary>
        /// Internal Use Constructor
        /// </summary>
        /// <param name="mi">method info</param>
        /// <param name="handObj">object to call function on</param>
        /// <param name="prefix">prefix for script function name</param>
        public ExternFunctionHandler(MethodInfo mi, object handObj,
            string prefix)
        {
            this.mi = mi;
            this.handObj = handObj;
            // The script-side name is the method name; the prefix parameter is not used here.
            this.functionName = mi.Name;
            ParameterInfo[] rParInfos = this.mi.GetParameters();
            this.parInfos = new ScriptFunctionParameterInfo[rParInfos.Length];
            int index = 0;
            // Parameter names and types are kept in declaration order, so the script's arguments
            // are matched by position.
            foreach (ParameterInfo parInfo in rParInfos)
            {
                ScriptFunctionParameterInfo info = new
                    ScriptFunctionParameterInfo();
                info.name = parInfo.Name;
                info.type = parInfo.ParameterType;
                this.parInfos[index] = info;
                index++;
            }
        }
    }
}
