// Stand-in for Noesis.Javascript: JavascriptContext and JavascriptException as PixelJS calls them, handing the
// work to the Jint interpreter. Values come back the way Noesis gives them: arrays as object[], objects as a
// Dictionary<string, object>, whole numbers as int, undefined and null as null.
using System;
using System.Collections.Generic;
using Jint;
using Jint.Native;
using Jint.Runtime;

namespace Noesis.Javascript
{
    public class JavascriptException : Exception
    {
        public JavascriptException(string message, int line) : base(message)
        {
            Line = line;
        }

        /// <summary>
        /// The 1-based line of the script where the error was raised; 0 when it is not known.
        /// </summary>
        public int Line { get; private set; }
    }

    public class JavascriptContext : IDisposable
    {
        private readonly Engine engine = new Engine();

        public object Run(string code)
        {
            return Call(() => engine.Evaluate(code));
        }

        public object GetParameter(string name)
        {
            return Call(() => engine.GetValue(name));
        }

        private static object Call(Func<JsValue> call)
        {
            try
            {
                return ToClr(call());
            }
            catch (JavaScriptException ex)
            {
                throw new JavascriptException(ex.Message, ex.Location.Start.Line);
            }
            catch (JintException ex)
            {
                throw new JavascriptException(ex.Message, 0);
            }
        }

        private static object ToClr(JsValue value)
        {
            if (value.IsUndefined() || value.IsNull())
                return null;
            if (value.IsBoolean())
                return value.AsBoolean();
            if (value.IsString())
                return value.AsString();
            if (value.IsNumber())
            {
                double d = value.AsNumber();
                if (d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue)
                    return (int)d;
                return d;
            }
            if (value.IsArray())
            {
                JsArray array = value.AsArray();
                object[] result = new object[(int)array.Length];
                for (int i = 0; i < result.Length; i++)
                    result[i] = ToClr(array[i]);
                return result;
            }
            if (value.IsObject() && !(value.AsObject() is Jint.Native.Function.Function))
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                foreach (KeyValuePair<JsValue, Jint.Runtime.Descriptors.PropertyDescriptor> property in value.AsObject().GetOwnProperties())
                    result[property.Key.ToString()] = ToClr(property.Value.Value);
                return result;
            }
            return value.ToObject();
        }

        public void Dispose()
        {
            engine.Dispose();
        }
    }
}
