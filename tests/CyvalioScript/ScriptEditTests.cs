/*
 * Exercises the script editor control and its colour dialogs through the WinForms controls they
 * build. Most tests create an editor with NewEdit, reach the inner RichTextBoxEx by its position
 * among the child controls, and read colours by selecting one character, which moves the caret, so
 * tests reselect before typing or pasting. Keystrokes are simulated by feeding Win32 key messages
 * to the protected WndProc by reflection, and tests that need focus, handles or layout first host
 * the editor in a shown Form. Clipboard tests drive the context menu items by index: 0 cuts, 1
 * copies, 2 pastes and 4 selects all.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cyvalio.Script.Controls;
using Cyvalio.Script.Forms;
using Cyvalio.Script.Utils;
using Xunit;

namespace Tests.CyvalioScript
{
    public class ScriptEditTests
    {
        /// <summary>
        /// The pattern is added before Text is assigned, so the initial text is already coloured;
        /// \b on both sides makes only the whole word var blue, not var inside a longer name.
        /// </summary>
        static ScriptEdit NewEdit(string text)
        {
            ScriptEdit edit = new ScriptEdit();
            edit.ScriptPatterns.Add(new ScriptPattern("\\b(var)\\b", Color.Blue));
            edit.Text = text;
            return edit;
        }

        // The text box sits in the editor's panel after the line numbers.
        static RichTextBoxEx Box(ScriptEdit edit)
        {
            // The indices follow the order of the editor's panel and that panel's children; if
            // that order changes, this cast throws.
            return (RichTextBoxEx)edit.Controls[0].Controls[1];
        }

        static RichTextBoxEx Shown(Form form, ScriptEdit edit)
        {
            // Docking to fill gives the box the form's client size, and showing the form creates
            // the window handles that focus, key messages and the position-to-index lookups use.
            edit.Dock = DockStyle.Fill;
            form.Controls.Add(edit);
            form.Show();
            return Box(edit);
        }

        static Color ColorAt(ScriptEdit edit, int pos, bool back = false)
        {
            RichTextBoxEx box = Box(edit);
            // Reading the colour means selecting one character, so this leaves the caret and
            // selection at pos; callers reselect before typing or pasting.
            box.Select(pos, 1);
            return back ? box.SelectionBackColor : box.SelectionColor;
        }

        static string TempFile()
        {
            // Only a unique path is built; no file is created here, so the save under test creates
            // it and the test deletes it.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void MatchedPatternIsColouredWhenTextIsSetAndWhileTyping()
        {
            ScriptEdit edit = NewEdit("var a = 1;\nb = 2;\n");
            int changes = 0;
            // Attached after the text is set, so only the insertion below is counted, and it must
            // raise Changed exactly once.
            edit.Changed += delegate { changes++; };
            // Position 1 is inside var; position 5 is the space after a, which keeps the default
            // black.
            Assert.Equal(Color.Blue.ToArgb(), ColorAt(edit, 1).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), ColorAt(edit, 5).ToArgb());

            RichTextBoxEx box = Box(edit);
            box.Select(box.TextLength, 0);
            box.SelectedText = "var c;";
            Assert.Equal(1, changes);
            // The text is now 24 characters, so Length minus 5 is 19, the a of the appended var.
            Assert.Equal(Color.Blue.ToArgb(), ColorAt(edit, edit.Text.Length - 5).ToArgb());
        }

        /// <summary>
        /// Control.WndProc is protected, so it is fetched by reflection; invoking it hands a
        /// message straight to the control's handler, bypassing the message queue, and virtual
        /// dispatch reaches the text box's own override.
        /// </summary>
        static readonly System.Reflection.MethodInfo wndProc = typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        // Each character comes to the text box as the key messages of a key press.
        static void Type(Control box, string text)
        {
            // For each character the messages are key down (0x100), character (0x102) and key up
            // (0x101). Down and up carry a virtual key code, the upper-case letter or 13 for a
            // line break; the character message carries the character itself, with a line break
            // sent as a carriage return, as the Enter key gives.
            foreach (char c in text)
                foreach (int msg in new[] { 0x100, 0x102, 0x101 })
                    wndProc.Invoke(box, new object[] { Message.Create(box.Handle, msg, new IntPtr(msg == 0x102 ? (c == '\n' ? '\r' : c) : (c == '\n' ? 13 : char.ToUpper(c))), IntPtr.Zero) });
        }

        // Ctrl held down over a letter's key press.
        static void CtrlKey(Control box, char letter)
        {
            // The sequence is Ctrl down (virtual key 0x11), the letter down, the character message
            // with the control code letter minus 64, the letter up and Ctrl up; for 'X', 88 - 64
            // gives 24, the code Ctrl+X types.
            foreach (int[] m in new[] { new[] { 0x100, 0x11 }, new[] { 0x100, letter }, new[] { 0x102, letter - 64 }, new[] { 0x101, letter }, new[] { 0x101, 0x11 } })
                wndProc.Invoke(box, new object[] { Message.Create(box.Handle, m[0], new IntPtr(m[1]), IntPtr.Zero) });
        }

        [Fact]
        public void TypedTextTakesTheForeColourButForPatternMatches()
        {
            using (Form form = new Form())
            {
                ScriptEdit edit = NewEdit("var a = 1;\n");
                edit.ScriptPatterns.Add(new ScriptPattern("\\b(\\d+)\\b", Color.Red));
                RichTextBoxEx box = Shown(form, edit);
                box.Select(box.TextLength, 0);
                Type(box, "m = 2;\nn = m;");
                // Carriage returns are stripped so the check does not depend on how the box stores
                // line breaks.
                Assert.Equal("var a = 1;\nm = 2;\nn = m;", edit.Text.Replace("\r", ""));
                // The start text is 11 characters, so 15 is the typed 2, 16 its semicolon and 18
                // the n of the new line: the digit turns red, but text typed next to it takes the
                // fore colour, not the red before it.
                Assert.Equal(Color.Red.ToArgb(), ColorAt(edit, 15).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), ColorAt(edit, 16).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), ColorAt(edit, 18).ToArgb());

                // A line pasted at a line's end right after typing there.
                box.Focus();
                // 17 is the end of m = 2;, so x goes there and the paste lands at 18; the seven
                // pasted characters leave the caret at 25, before the line's own break, and 22 is
                // the pasted 3.
                box.Select(17, 0);
                Type(box, "x");
                Clipboard.SetText("k = 3;\n");
                box.ContextMenuStrip.Items[2].PerformClick();
                Assert.Equal("var a = 1;\nm = 2;xk = 3;\n\nn = m;", edit.Text.Replace("\r", ""));
                Assert.Equal(25, box.SelectionStart);
                Assert.Equal(Color.Red.ToArgb(), ColorAt(edit, 22).ToArgb());
            }
        }

        [Fact]
        public void AfterTypingAPointPastALinesEndIsAtThatLinesEnd()
        {
            using (Form form = new Form())
            {
                ScriptEdit edit = NewEdit("var a = 1;\nb = 2;\nvar c;\nd = 4;\n");
                RichTextBoxEx box = Shown(form, edit);
                box.Focus();
                // Position 17 is the end of b = 2;, so the text is typed past that line's end.
                box.Select(17, 0);
                Type(box, " x");
                // A line typed and broken at the text's end.
                box.Select(box.TextLength, 0);
                Type(box, "var e;\nf");
                string[] lines = edit.Text.Split('\n');
                // Every line is checked except the piece after the final break; start advances by
                // the line's length plus one for its break, so the first line, var a = 1;, starts
                // at 0 and must map to index 10.
                for (int line = 0, start = 0; line < lines.Length - 1; start += lines[line++].Length + 1)
                {
                    Point p = box.GetPositionFromCharIndex(start);
                    // The point is 10 pixels in from the right edge and 2 below the line's top, so
                    // it falls past the end of that line's text and must give the index just
                    // before its break, not one on the next line.
                    Assert.Equal(start + lines[line].Length, box.GetCharIndexFromPosition(new Point(box.ClientSize.Width - 10, p.Y + 2)));
                }
            }
        }

        [Fact]
        public void ObjectNameIsColouredUntilRemoved()
        {
            ScriptEdit edit = NewEdit("var p;\n p.x = 1;\n");
            edit.AddObjectName("p");
            // Position 8 is the p of p.x on the second line, after its leading space.
            Assert.Equal(Color.Green.ToArgb(), ColorAt(edit, 8).ToArgb());
            edit.RemoveObjectName("p");
            Assert.Equal(Color.Black.ToArgb(), ColorAt(edit, 8).ToArgb());
        }

        [Fact]
        public void ErrorLineIsMarkedAndReset()
        {
            ScriptEdit edit = NewEdit("var a = 1;\nbad;\n");
            edit.SetErrorLine(1, "Error parsing syntax!");
            Assert.Equal(Color.Maroon.ToArgb(), ColorAt(edit, 12, true).ToArgb());
            // Mono draws no selection background, so the marked text is maroon there.
            Assert.Equal(Color.Maroon.ToArgb(), ColorAt(edit, 12).ToArgb());
            // After the reset the text returns to black, the background loses the maroon, and var
            // on the first line is still blue, so the pattern colouring survives the reset.
            edit.ResetErrorLine();
            Assert.Equal(Color.Black.ToArgb(), ColorAt(edit, 12).ToArgb());
            Assert.NotEqual(Color.Maroon.ToArgb(), ColorAt(edit, 12, true).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), ColorAt(edit, 0).ToArgb());
        }

        [Fact]
        public void TextRoundTripsThroughAFileAndAnUnreadableFileReturnsFalse()
        {
            string file = TempFile();
            // The umlaut and sharp s check that non-ASCII text survives the save and load; the
            // loaded editor has the var pattern, so loading also colours.
            ScriptEdit edit = NewEdit("var s = 'grüße';\next.print(s);\n");
            Assert.True(edit.SaveToFile(file));
            ScriptEdit loaded = NewEdit("");
            Assert.True(loaded.LoadFromFile(file));
            Assert.Equal(edit.Text, loaded.Text);
            Assert.Equal(Color.Blue.ToArgb(), ColorAt(loaded, 0).ToArgb());
            File.Delete(file);

            // Each failing case returns false rather than throwing: the deleted file, a save whose
            // directory does not exist, a save to a directory path and a load from one; the last
            // assert shows a failed load leaves the text unchanged.
            Assert.False(loaded.LoadFromFile(file));
            Assert.False(loaded.SaveToFile(Path.Combine(file, "missing", "x.txt")));
            Assert.False(loaded.SaveToFile(Path.GetTempPath()));
            Assert.False(loaded.LoadFromFile(Path.GetTempPath()));
            Assert.Equal(edit.Text, loaded.Text);
        }

        [Fact]
        public void RegionRemovedOutOfStartOrderLeavesTheOthersInBothLists()
        {
            // A plain editor is used so only the two patterns here make regions: b in red, added
            // first, and a in blue, for the text a b.
            ScriptEdit edit = new ScriptEdit();
            edit.ScriptPatterns.Add(new ScriptPattern("b", Color.Red));
            edit.ScriptPatterns.Add(new ScriptPattern("a", Color.Blue));
            edit.Text = "a b";
            // The region lists are private, so the field is read by reflection.
            ScriptTextRegions regions = (ScriptTextRegions)typeof(ScriptEdit).GetField("scrTextRegs",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(edit);
            // FintRegionAfter(1) finds the region after position 1, the b at 2; removing it must
            // leave a blue and turn b back to the fore colour.
            regions.TextRegions.RemoveRegion(regions.TextRegions.FintRegionAfter(1));
            Assert.Equal(Color.Blue.ToArgb(), ColorAt(edit, 0).ToArgb());
            Assert.Equal(edit.ForeColor.ToArgb(), ColorAt(edit, 2).ToArgb());
            // Both info dumps must agree and begin with the remaining region at start 0, length 1,
            // text a, so the removal left the same single entry in each list.
            Assert.Equal(regions.GetInfo(true), regions.GetInfo(false));
            Assert.StartsWith("I: 0,\tE: F,\tS: 0,\tL: 1,\tT: [a]", regions.GetInfo(false));
            regions.TextRegions.UpdateSortedList();
            // After the sorted list is rebuilt, the region found before position 1 must be the
            // very object at index 0.
            Assert.Same(regions.TextRegions[0], regions.TextRegions.FintRegionBefore(1));
        }

        [Fact]
        public void PatternSetRoundTripsThroughXml()
        {
            string file = TempFile();
            ScriptEdit edit = NewEdit("");
            // The editor already holds the var pattern, so three patterns are saved; this one also
            // carries a background colour.
            edit.ScriptPatterns.Add(new ScriptPattern("'[^']*'", Color.Brown, Color.Yellow));
            // This pattern contains ]]>, the sequence that ends an XML CDATA section, so it checks
            // the text survives however the file writes it.
            edit.ScriptPatterns.Add(new ScriptPattern("a]]>b", Color.Red));
            edit.SaveToXml(file);
            ScriptEdit loaded = new ScriptEdit();
            loaded.LoadFromXml(file);
            File.Delete(file);
            // The loaded editor starts with no patterns, so all three come from the file, in the
            // order they were added.
            Assert.Equal(3, loaded.ScriptPatterns.Count);
            Assert.Equal("a]]>b", loaded.ScriptPatterns[2].Pattern);
            Assert.Equal("'[^']*'", loaded.ScriptPatterns[1].Pattern);
            Assert.Equal(Color.Brown.ToArgb(), loaded.ScriptPatterns[1].ForeColor.ToArgb());
            Assert.Equal(Color.Yellow.ToArgb(), loaded.ScriptPatterns[1].BackColor.ToArgb());
        }

        [Fact]
        public void MenuCopiesAndPastesPlainText()
        {
            ScriptEdit edit = NewEdit("");
            edit.ScriptPatterns.Add(new ScriptPattern("\\b(\\d+)\\b", Color.Red));
            edit.Text = "var a = 6;\nvar b = 7;\nvar c;";
            RichTextBoxEx box = Box(edit);
            // The text is 28 characters; var at 0 is copied, and only plain text, no RTF, may
            // reach the clipboard.
            box.Select(0, 3);
            ToolStripItemCollection items = box.ContextMenuStrip.Items;
            items[1].PerformClick();
            Assert.False(Clipboard.ContainsText(TextDataFormat.Rtf));
            box.Select(box.TextLength, 0);
            items[2].PerformClick();
            Assert.Equal("var a = 6;\nvar b = 7;\nvar c;var", edit.Text);
            // 28 is the v of the pasted var; its font size must equal the editor's, so the paste
            // brought no other formatting.
            box.Select(28, 1);
            Assert.Equal(edit.Font.Size, box.SelectionFont.Size);
            // Item 4 selects all, so copying then puts the whole text on the clipboard.
            items[4].PerformClick();
            Assert.Equal(edit.Text.Length, box.SelectionLength);
            items[1].PerformClick();
            Assert.Equal(edit.Text, Clipboard.GetText());

            // A selection over two lines is copied and cut as it is, and pasted back in the editor's colours.
            box.Select(11, 14);
            // 11 to 24 covers var b = 7;, its break and the var of the last line; the clipboard is
            // cleared before cutting so the cut itself has to fill it.
            items[1].PerformClick();
            Assert.Equal("var b = 7;\nvar", Clipboard.GetText());
            Clipboard.Clear();
            items[0].PerformClick();
            Assert.Equal("var b = 7;\nvar", Clipboard.GetText());
            Assert.Equal("var a = 6;\n c;var", edit.Text);
            // After the cut, 8 is the 6 of the first line, still red.
            Assert.Equal(Color.Red.ToArgb(), ColorAt(edit, 8).ToArgb());
            box.Select(11, 0);
            items[2].PerformClick();
            Assert.Equal("var a = 6;\nvar b = 7;\nvar c;var", edit.Text);
            // Pasted back at 11, the var there is blue, 19 is the 7 in red and 20 its semicolon in
            // black.
            Assert.Equal(Color.Blue.ToArgb(), ColorAt(edit, 11).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ColorAt(edit, 19).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), ColorAt(edit, 20).ToArgb());
        }

        [Fact]
        public void CtrlXAndCtrlVCutAndPastePlainText()
        {
            using (Form form = new Form())
            {
                ScriptEdit edit = NewEdit("");
                edit.ScriptPatterns.Add(new ScriptPattern("\\b(\\d+)\\b", Color.Red));
                edit.Text = "var a = 6;\nvar b = 7;\nvar c;\n";
                RichTextBoxEx box = Shown(form, edit);
                box.Focus();
                // 11 with length 9 selects var b = 7 without its semicolon; after the cut, 19 is
                // the break at the end of var c;.
                box.Select(11, 9);
                CtrlKey(box, 'X');
                Assert.False(Clipboard.ContainsText(TextDataFormat.Rtf));
                Assert.Equal("var b = 7", Clipboard.GetText());
                Assert.Equal("var a = 6;\n;\nvar c;\n", edit.Text);
                box.Select(19, 0);
                CtrlKey(box, 'V');
                Assert.Equal("var a = 6;\n;\nvar c;var b = 7\n", edit.Text);
                // Pasting nine characters at 19 leaves the caret at 28, right after the 7.
                Assert.Equal(28, box.SelectionStart);
                // A letter typed right after the paste ends the number it joins.
                Type(box, "x");
                // 19 is the pasted var; 27 is the 7, which the word-bounded digit pattern no
                // longer matches once x follows it. The font size is then read on that 7, the
                // character ColorAt just selected.
                Assert.Equal(Color.Blue.ToArgb(), ColorAt(edit, 19).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), ColorAt(edit, 27).ToArgb());
                Assert.Equal(edit.Font.Size, box.SelectionFont.Size);

                // The same text pasted over itself keeps its colours.
                box.Select(19, 10);
                CtrlKey(box, 'C');
                CtrlKey(box, 'V');
                Assert.Equal(Color.Blue.ToArgb(), ColorAt(edit, 19).ToArgb());
            }
        }

        [Fact]
        public void ColourIsChosenFromHueSliderAndSquare()
        {
            using (ColorEditForm form = new ColorEditForm(Color.SteelBlue))
            {
                // Colour comparisons here go through ColorCloseness, which allows 2 per channel.
                Assert.Equal(Color.SteelBlue.ToArgb(), form.SelectedColor.ToArgb(), new ColorCloseness());
                ColorSliderUserControl slider = form.Controls.OfType<ColorSliderUserControl>().Single();
                ColorGradientControl square = form.Controls.OfType<ColorGradientControl>().Single();
                // A third of the slider is about 120 degrees of hue, the green range the square's
                // base colour must fall in.
                slider.SliderPosition = 1 / 3f;
                Assert.InRange(square.BaseColor.GetHue(), 110, 130);
                square.Saturation = 1;
                square.Brightness = 0.5f;
                // Full saturation at half brightness on that hue must give exactly 0, 128, 0.
                Assert.Equal(Color.FromArgb(0, 128, 0).ToArgb(), form.SelectedColor.ToArgb());
                // A drag that leaves the square shows no message.
                Assert.Empty(ModalDialogs.CloseWhile(delegate
                {
                    // A button press followed by leaving the control with no release is a drag out
                    // of the square.
                    Invoke(square, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    Invoke(square, "OnMouseLeave", EventArgs.Empty);
                }));
            }
        }

        static void Invoke(Control control, string method, EventArgs e)
        {
            // The On methods are protected, so they are fetched from Control by reflection; Invoke
            // dispatches virtually, so the derived control's overrides run.
            typeof(Control).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        [Fact]
        public void PickerPaintsFromItsBaseColourToWhite()
        {
            using (ColorPickerUserControl picker = new ColorPickerUserControl { BaseColor = Color.Blue })
            using (Bitmap bitmap = new Bitmap(picker.Width, picker.Height))
            {
                picker.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                // The pixel 4 from the left at height 10 must be the base colour, and the middle
                // pixel halfway to white: about 127 for red and green, with blue at 255.
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(4, 10).ToArgb());
                Assert.Equal(Color.FromArgb(127, 127, 255).ToArgb(), bitmap.GetPixel(bitmap.Width / 2, 10).ToArgb(), new ColorCloseness());
            }
        }

        /// <summary>
        /// Treats two ARGB values as equal when red, green and blue each differ by at most 2; alpha
        /// is not compared. GetHashCode returns 0 for every value, so close but unequal values
        /// never hash apart and Equals alone decides.
        /// </summary>
        class ColorCloseness : System.Collections.Generic.IEqualityComparer<int>
        {
            public bool Equals(int a, int b)
            {
                Color x = Color.FromArgb(a), y = Color.FromArgb(b);
                return Math.Abs(x.R - y.R) <= 2 && Math.Abs(x.G - y.G) <= 2 && Math.Abs(x.B - y.B) <= 2;
            }

            public int GetHashCode(int a) { return 0; }
        }
    }
}
