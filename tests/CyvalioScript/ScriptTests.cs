/*
 * Tests the script engine end to end. Compile builds a Script, attaches an ExternOutput that
 * writes into a RichTextBox and compiles the code; Run executes it and returns the box's text.
 * Printed values are joined with no separator, so the expected outputs read as one run-together
 * string. Other tests read compiled variables from the main function, check the messages of failed
 * compiles, recompile, call an extern handler, and cover the MSMisc split and compression helpers.
 */
using System;
using System.Windows.Forms;
using Cyvalio.Script.Scripting;
using Cyvalio.Script.Scripting.Extern;
using Cyvalio.Script.Utils;
using Xunit;

namespace Tests.CyvalioScript
{
    public class ScriptTests
    {
        static Script Compile(string code, RichTextBox output)
        {
            Script script = new Script();
            // The object is not kept by the test; ext.print works afterwards with nothing else
            // added, so construction alone connects it to the script.
            new ExternOutput(script, output);
            script.Compile(code);
            return script;
        }

        static string Run(string code)
        {
            RichTextBox output = new RichTextBox();
            Compile(code, output).Run();
            return output.Text;
        }

        [Fact]
        public void ScriptRunsVariablesAssignmentsAndExternPrint()
        {
            // Single and double quotes both delimit strings, a reassigned to 2 prints as 2, and
            // the four prints run together into hi2latera, b.
            Assert.Equal("hi2latera, b", Run("var a = 1.5;\nvar s = \"hi\";\nvar c;\nc = 'later';\na = 2;\next.print(s);\next.print(a);\next.print(c);\next.print('a, b');"));
        }

        [Fact]
        public void DeclarationsTakeNumberStringOrNoValue()
        {
            Script script = Compile("var a = -1.5; var s = 'x'; var d = \"y\"; var n;", new RichTextBox());
            VariableElement a = (VariableElement)script.mainFunction.variables["a"];
            Assert.Equal(-1.5f, a.value);
            Assert.Equal("number", a.Type);
            Assert.Equal("x", ((VariableElement)script.mainFunction.variables["s"]).value);
            Assert.Equal("string", ((VariableElement)script.mainFunction.variables["d"]).Type);
            // Value gives the text Null for a variable declared without a value.
            Assert.Equal("Null", ((VariableElement)script.mainFunction.variables["n"]).Value);
        }

        [Theory]
        [InlineData("x = 1;", "Element: assign\nVariable [x] not declared!")]
        [InlineData("var a = 1; var a = 2;", "Variable with same name already exists!")]
        [InlineData("var a = abc;", "Error parsing variable value!")]
        [InlineData("ext.print(1 + 2);", "External function has some bad parameters!")]
        [InlineData("ext.print('a', 'b');", "External function has wrong number of parameters!")]
        [InlineData("ext.nothing(1);", "External function not registered!")]
        [InlineData("foo bar;", "Error parsing syntax!")]
        [InlineData("var c; c = x + 1;", "Operand [x] is not a declared variable or a number!")]
        public void CompileErrorsThrowTheScriptMessage(string code, string message)
        {
            // Assert.Throws needs the exact type, so compile errors are plain Exception objects
            // whose message starts with a fixed heading and then holds the specific message.
            Exception e = Assert.Throws<Exception>(() => Compile(code, new RichTextBox()));
            Assert.StartsWith("Script compilation failed!\n", e.Message);
            Assert.Contains(message, e.Message);
        }
    
        [Fact]
        public void OperatorsComputeOnVariablesAndNumbers()
        {
            // The prints give 9, 3, 18 and then 18 / 9 = 2, run together as 93182.
            Assert.Equal("93182", Run("var a = 6; var b = 3; var c; c = a + b; ext.print(c); c = a - b; ext.print(c);" +
                "c = a * b; ext.print(c); c = c / 9; ext.print(c);"));
        }

        [Fact]
        public void CompilingTwiceRunsTheProgramOnce()
        {
            RichTextBox output = new RichTextBox();
            string code = "var a = 2; var b = 3; var c; c = a * b; ext.print(c); c = c - 1; ext.print(c);";
            Script script = Compile(code, output);
            // Recompiling must replace the program, not add to it: one run prints 6 and 5 once,
            // where two copies would print 6565.
            script.Compile(code);
            script.Run();
            Assert.Equal("65", output.Text);
        }

        [Fact]
        public void MiscSplitsAtEachSeparatorAndDecompressesLargeData()
        {
            // A leading separator gives an empty first element; 10000 equal bytes check a round
            // trip through compression.
            Assert.Equal(new[] { "", "a", "b" }, MSMisc.StringSplitByString(",a,b", ","));
            byte[] data = System.Text.Encoding.ASCII.GetBytes(new string('a', 10000));
            Assert.Equal(data, MSMisc.DataDecomp(MSMisc.DataComp(data)));
        }

        public class Counter
        {
            public int calls;
            public void tick() { calls++; }
        }

        [Fact]
        public void ExternFunctionWithoutArgumentsIsCalledOncePerRun()
        {
            Script script = new Script();
            Counter counter = new Counter();
            script.AddExternFunctionHandler(new ExternFunctionHandler(typeof(Counter).GetMethod("tick"), counter, "test"));
            script.Compile("ext.tick();");
            script.Run();
            script.Run();
            // Two runs give two calls, so compiling alone never calls the handler.
            Assert.Equal(2, counter.calls);
        }
    }
}
