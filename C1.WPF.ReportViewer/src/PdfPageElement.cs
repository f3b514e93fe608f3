/*
 * Renders one PDF page onto a WPF canvas by running its content stream. Parsed objects are read
 * one at a time: operands are pushed on an operand stack, and each recognised operator pops its
 * operands and either updates graphics or text state or adds a Path, TextBlock, Image or Rectangle
 * child. LoadHeader sets up the clip and the transform that flips PDF's y-up space into the
 * canvas. ContinueLoadingCommands then runs the content, possibly in several time-limited slices
 * that resume the same reader, and LoadAnnotations adds link and widget overlays afterwards. Form
 * XObjects and widget appearances run their own content through the same loop, with the state
 * saved and restored around them, and each added TextBlock is recorded with the character position
 * of its first character.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Globalization;
using System.Windows.Input;
using System.Text;

namespace C1.WPF.ReportViewer
{



    /// <summary>
    /// Canvas whose children are laid out in PDF user-space units; the render transform built in
    /// LoadHeader maps them to device pixels.
    /// </summary>
    internal class PdfPageElement : Canvas
    {
        /// <summary>
        /// Page being rendered; its PdfObject is temporarily replaced while a form XObject runs, so
        /// resource lookups resolve against the form.
        /// </summary>
        private PdfPage _page;

        /// <summary>
        /// TextBlock made by the last string shown on the current text line. The next string is
        /// placed after its measured width, and setting the text matrix or ending a text object
        /// clears it.
        /// </summary>
        private TextBlock _textBlock;
        /// <summary>
        /// Shared black brush, used as the colour after a colour-space change and as the hit-area
        /// fill of links.
        /// </summary>
        internal static SolidColorBrush _brBlack = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// Current graphics state: matrix, path being built, clip, colours, stroke settings and the
        /// canvas that new children are added to.
        /// </summary>
        private GraphicsState _gState;
        /// <summary>
        /// Operand stack. Every non-operator object read from content is pushed here, and operators
        /// pop their operands in reverse, so the last operand written is the first one popped.
        /// </summary>
        private Stack<object> _stack = new Stack<object>();

        TextState _tState = new TextState();
        /// <summary>
        /// Saved text and graphics states; SaveGraphicsState pushes onto both stacks together and
        /// RestoreGraphicsState pops from both.
        /// </summary>
        Stack<TextState> _tsStack = new Stack<TextState>();
        Stack<GraphicsState> _gsStack = new Stack<GraphicsState>();

        /// <summary>
        /// Maps each TextBlock added to the canvas to the character position of its first character
        /// in page reading order.
        /// </summary>
        Dictionary<TextBlock, int> _textBlockIndex = new Dictionary<TextBlock, int>();
        /// <summary>
        /// Running character position: it grows by the length of each shown string and by one more
        /// at each ET, so text objects are kept one position apart.
        /// </summary>
        int _textIndex;

        static string[] _ligatures = new string[] { "ff", "fi", "fj", "fl", "fr", "ft", "fy", "tf", "ti", "tj", "tl", "tr", "tt", "ty", "Fi", "Ff" };

        /// <summary>
        /// Content reader of the page, created on the first call to ContinueLoadingCommands and
        /// kept so that later calls resume where the previous slice stopped.
        /// </summary>
        BinaryReader _binReader;

        /// <summary>
        /// Form objects whose content is running at the moment; a form that draws itself, directly
        /// or through other forms, is refused instead of recursing.
        /// </summary>
        HashSet<PdfObject> _formsInProgress = new HashSet<PdfObject>();

        /// <summary>
        /// Sizes the canvas in device units as the page rectangle times the platform DPI factor,
        /// and points the new graphics state at this canvas.
        /// </summary>
        internal PdfPageElement(PdfPage page)
        {
            _gState = new GraphicsState() { Canvas = this };
            _page = page;
            Rect r = page.PageRectangle;
            Width = r.Width * PlatformIndependent.DPI;
            Height = r.Height * PlatformIndependent.DPI;
        }



        /// <summary>
        /// Sets the clip and render transform that map page space onto the canvas. The group
        /// applies its transforms in order: scaling by DPI with Y negated, then shifting down by
        /// Height. Together they send a PDF point (x, y) to (x·DPI, Height − y·DPI), so the page's
        /// bottom-left origin lands at the canvas's bottom-left corner. For rotated pages a
        /// rotation and a second shift follow, which move the rotated content back into the visible
        /// area.
        /// </summary>
        internal void LoadHeader()
        {
            // At 90 and 270 degrees the visible area has its width and height swapped, so the clip
            // rectangle is swapped too; any other rotation value leaves the clip unset.
            switch ((int)_page.Rotate)
            {
                case 0:
                case 180:
                    Clip = new RectangleGeometry { Rect = new Rect(0, 0, this.Width, this.Height) };
                    break;
                case 90:
                case 270:
                    Clip = new RectangleGeometry { Rect = new Rect(0, 0, this.Height, this.Width) };
                    break;
            }
            TransformGroup tg = new TransformGroup();
            RenderTransform = tg;
            {
                ScaleTransform st = new ScaleTransform();
                st.ScaleX = PlatformIndependent.DPI;
                st.ScaleY = -PlatformIndependent.DPI;
                tg.Children.Add(st);
                {
                    TranslateTransform tt = new TranslateTransform();
                    // Height is already in device units, so this shift comes after the scaling.
                    tt.Y = this.Height;
                    tg.Children.Add(tt);
                    {
                        if (_page.Rotate != 0)
                        {
                            RotateTransform rt = new RotateTransform();
                            rt.Angle = _page.Rotate;
                            tg.Children.Add(rt);
                            TranslateTransform tt2 = new TranslateTransform();
                            // Rotating about the origin moves content out of the positive
                            // quadrant, and each shift moves it back. Example: at 90 degrees (x,
                            // y) becomes (−y, x), where −y lies between −Height and 0, and adding
                            // Height to X brings it back into 0 to Height.
                            switch ((int)_page.Rotate)
                            {
                                case 90:
                                    tt2.X = this.Height;
                                    break;
                                case 180:
                                    tt2.X = this.Width;
                                    tt2.Y = this.Height;
                                    break;
                                case 270:
                                    tt2.X = this.Width - this.Height;
                                    tt2.Y = this.Height;
                                    break;
                            }
                            tg.Children.Add(tt2);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Runs content-stream commands until the stream ends or timeOut has elapsed, and returns
        /// true only when the stream is finished; a zero timeOut runs everything. Repeated calls
        /// render the page in slices, because the same reader and operand stack carry over between
        /// calls.
        /// </summary>
        public bool ContinueLoadingCommands(TimeSpan timeOut)
        {
            if (_binReader == null)
            {
                _binReader = _page.GetContent();
            }

            return RunLoop(_binReader, timeOut);
        }

        /// <summary>
        /// Reads the page's /Annots array. Entries may be indirect objects or inline dictionaries,
        /// and both reach ProcessAnnotation as dictionaries. Children added later are drawn above
        /// earlier ones, so link areas end up on top of the page content.
        /// </summary>
        public void LoadAnnotations()
        {
            // Add annotations, such as links, after loading the page finishes
            List<object> annotList = PdfObject.Dereference(_page.PdfObject.GetValue("/Annots")) as List<object>;
            if (annotList != null)
            {
                foreach (object o in annotList)
                {
                    PdfObject annotObject = o as PdfObject;
                    if (annotObject != null)
                    {
                        ProcessAnnotation(annotObject.Dictionary);
                    }
                    Dictionary<string, object> annot = o as Dictionary<string, object>;
                    if (annot != null)
                    {
                        ProcessAnnotation(annot);
                    }
                }
            }
        }


        /// <summary>
        /// Reads one parsed object per iteration. A null marks the end of content and returns true,
        /// a string naming a known operator is executed, and anything else (numbers, names, arrays,
        /// strings, dictionaries) is pushed as an operand. The elapsed-time check runs after each
        /// object, so each call processes at least one object, and a zero timeOut turns the check
        /// off.
        /// </summary>
        private bool RunLoop(BinaryReader reader, TimeSpan timeOut)
        {
            // Wall-clock start of this slice; the timeout is measured from here.
            DateTime sw = DateTime.Now;

            do
            {
                object o = _page.Parser.GetObject(reader);
                if (o == null)
                {
                    return true;

                }
                if (o is string && PdfParser.Operators.ContainsKey(o.ToString()))
                {
                    ExecuteCommand(o.ToString(), reader);
                }
                else
                {
                    _stack.Push(o);

                }
            } while (!(timeOut != TimeSpan.Zero && DateTime.Now - sw > timeOut));
            return false;
        }


        /// <summary>
        /// Each read runs the header setup, the remaining commands with no time limit and the
        /// annotation loading, and then returns the map.
        /// </summary>
        internal Dictionary<TextBlock, int> TextBlockIndex
        {
            get
            {
                LoadHeader();
                ContinueLoadingCommands(TimeSpan.Zero);
                LoadAnnotations();
                return _textBlockIndex;
            }
        }


        /// <summary>
        /// Only the /Link and /Widget subtypes produce elements; other subtypes and a missing
        /// /Subtype are ignored.
        /// </summary>
        private void ProcessAnnotation(Dictionary<string, object> annot)
        {
            object type = null;
            annot.TryGetValue("/Subtype", out type);
            switch (type as string)
            {
                case "/Link":
                    {
                        AddLinks(annot);
                        return;
                    }
                case "/Widget":
                    {
                        AddWidget(annot);
                        return;
                    }
            }
        }

        /// <summary>
        /// Needs a /Rect of at least four numbers and either a /Dest or an /A entry. The rectangle
        /// is placed in page units, with Top set to the lower y value because the canvas y axis
        /// points up after the page transform. Example: /Rect [72 700 144 720] gives Left 72, Top
        /// 700, Width 72 and Height 20. The black fill at opacity 0 keeps the area hit-testable
        /// while invisible, and Tag keeps the annotation for the click handler.
        /// </summary>
        private void AddLinks(Dictionary<string, object> annot)
        {
            object o;
            annot.TryGetValue("/Rect", out o);
            List<object> rect1 = o as List<object>;
            if (rect1 == null || rect1.Count < 4)
            {
                return;
            }

            if (!annot.ContainsKey("/Dest") && !annot.ContainsKey("/A"))
            {
                return;
            }

            double left1 = Util.ParseDouble(rect1[0]);
            double bottom1 = Util.ParseDouble(rect1[1]);
            double right1 = Util.ParseDouble(rect1[2]);
            double top1 = Util.ParseDouble(rect1[3]);

            Rectangle r = new Rectangle();
            r.SetValue(Canvas.LeftProperty, left1);
            r.SetValue(Canvas.TopProperty, Math.Min(bottom1, top1));
            r.Width = Math.Abs(right1 - left1);
            r.Height = Math.Abs(top1 - bottom1);
            r.Fill = _brBlack;
            r.Opacity = 0;
            r.Cursor = Cursors.Hand;
            r.Tag = annot;

            r.MouseEnter += new System.Windows.Input.MouseEventHandler(r_MouseEnter);
            r.MouseLeave += new System.Windows.Input.MouseEventHandler(r_MouseLeave);
            r.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(r_MouseLeftButtonDown);

            Children.Add(r);
        }

        /// <summary>
        /// Shows a faint highlight while the pointer is over a link.
        /// </summary>
        void r_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Rectangle r = sender as Rectangle;
            r.Opacity = 0.1;
        }

        void r_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Rectangle r = sender as Rectangle;
            r.Opacity = 0;
        }

        /// <summary>
        /// Passes the stored annotation dictionary and the document's page list to the parser,
        /// which carries out the navigation.
        /// </summary>
        void r_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Rectangle r = sender as Rectangle;
            Dictionary<string, object> annot = r.Tag as Dictionary<string, object>;
            _page.Parser.OnNavigateLink(annot, _page.Parser.Pages);
        }

        /// <summary>
        /// Draws the normal appearance (/AP, then /N) of a form field at the field's position. The
        /// appearance is a form XObject drawn from its own origin, so a translation to the
        /// lower-left corner of /Rect is combined with the current matrix, and the save and restore
        /// keep that change local. A missing /Rect, /AP or /N skips the field.
        /// </summary>
        private void AddWidget(Dictionary<string, object> annot)
        {
            object o;
            annot.TryGetValue("/Rect", out o);
            List<object> rect1 = o as List<object>;
            if (rect1 == null || rect1.Count < 4)
            {
                return;
            }
            double left1 = Util.ParseDouble(rect1[0]);
            double bottom1 = Util.ParseDouble(rect1[1]);
            double right1 = Util.ParseDouble(rect1[2]);
            double top1 = Util.ParseDouble(rect1[3]);

            annot.TryGetValue("/AP", out o);
            Dictionary<string, object> ap = o as Dictionary<string, object>;
            if (ap == null)
            {
                return;
            }
            ap.TryGetValue("/N", out o);
            PdfObject N = o as PdfObject;
            if (N == null)
            {
                return;
            }

            SaveGraphicsState();
            _gState.Matrix = Util.AppendMatrix(new Matrix(1, 0, 0, 1, left1, bottom1), _gState.Matrix);

            AddForm(N);

            RestoreGraphicsState();
        }


        /// <summary>
        /// Dispatches one content operator. Its operands already sit on _stack in written order, so
        /// each case pops them from last to first. Operators with no case here have no effect.
        /// </summary>
        private void ExecuteCommand(string command, BinaryReader br)
        {
            switch (command)
            {
                case "w":
                    _gState.StrokeThickness = PopDouble();
                    break;
                case "J":
                    SetPenCap(PopInt());
                    break;
                case "j":
                    SetPenJoin(PopInt());
                    break;
                case "M":
                    SetMiterLimit(PopDouble());
                    break;
                case "gs":
                    SetGraphicsState();
                    break;
                // The d operator takes a dash array and then a phase; the phase is on top of the
                // stack, so it is popped before the array.
                case "d":
                    {
                        _gState.StrokeDashOffset = PopDouble();
                        DoubleCollection dc = new DoubleCollection();
                        var list = (List<object>)_stack.Pop();
                        foreach (var obj in list)
                        {
                            dc.Add(Util.ParseDouble(obj));
                        }
                        _gState.StrokeDashArray = dc;
                    }
                    break;
                case "q":
                    SaveGraphicsState();
                    break;
                case "Q":
                    RestoreGraphicsState();
                    break;
                case "cm":
                    ConcatenateTransform();
                    break;
                case "m":
                    AddSubPath();
                    // A move starts a new subpath: a separator goes in first, then the popped
                    // point.
                    AddPoints(1);
                    break;
                case "l":
                    AddPoints(1);
                    break;
                case "c":
                    {
                        Point p3 = PopPoint();
                        Point p2 = PopPoint();
                        Point p1 = PopPoint();
                        AddBezier(p1, p2, p3);
                        break;
                    }
                case "v":
                    {
                        Point p3 = PopPoint();
                        Point p2 = PopPoint();
                        // The v operator uses the current point, the last point of the path, as
                        // its first control point.
                        Point p1 = _gState.Path[_gState.Path.Count - 1];
                        AddBezier(p1, p2, p3);
                        break;
                    }
                case "y":
                    {
                        // The y operator writes the first control point and then the end point;
                        // the end point also serves as the second control point.
                        Point p3 = PopPoint();
                        Point p2 = PopPoint();
                        AddBezier(p2, p3, p3);
                        break;
                    }
                case "h":
                    ClosePath();
                    break;
                case "re":
                    AddRectangle();
                    break;
                case "S":
                    // The fill rule only affects filling, so the rule passed with S and s has no
                    // visible effect.
                    FillStrokePath(false, true, FillRule.EvenOdd);
                    break;
                case "s":
                    ClosePath();
                    FillStrokePath(false, true, FillRule.EvenOdd);
                    break;
                case "f":
                case "F":
                    FillStrokePath(true, false, FillRule.Nonzero);
                    break;
                case "f*":
                    FillStrokePath(true, false, FillRule.EvenOdd);
                    break;
                case "B":
                    FillStrokePath(true, true, FillRule.Nonzero);
                    break;
                case "B*":
                    FillStrokePath(true, true, FillRule.EvenOdd);
                    break;
                case "b":
                    ClosePath();
                    FillStrokePath(true, true, FillRule.Nonzero);
                    break;
                case "b*":
                    ClosePath();
                    FillStrokePath(true, true, FillRule.EvenOdd);
                    break;
                case "n":
                    // Discards the current path without painting it.
                    _gState.Path.Clear();
                    break;
                case "W":
                    _gState.SetClippingPath(FillRule.Nonzero);
                    break;
                case "W*":
                    _gState.SetClippingPath(FillRule.EvenOdd);
                    break;
                case "BT":
                    // BT starts a text object with identity text and line matrices.
                    SetTextMatrix(new Matrix());
                    break;
                case "ET":
                    // Moves the character position on by one so that text objects stay apart in
                    // the index, and forgets the current block so the next text object starts a
                    // fresh one.
                    _textIndex++;
                    _textBlock = null;
                    break;
                case "Tc":
                    SetCharSpacing();
                    break;
                case "Tw":
                    SetWordSpacing();
                    break;
                case "Tz":
                    SetHorizontalTextScaling();
                    break;
                case "TL":
                    SetTextLeading();
                    break;
                case "Tf":
                    SetTextFontAndSize();
                    break;
                case "Tr":
                    SetTextRenderingMode();
                    break;
                case "Ts":
                    SetTextRise();
                    break;
                case "Td":
                    MoveTextPosition(false);
                    break;
                case "TD":
                    MoveTextPosition(true);
                    break;
                case "Tm":
                    SetTextMatrix();
                    break;
                case "T*":
                    MoveTextPositionToNextLine();
                    break;
                case "Tj":
                    ShowString();
                    break;
                case "TJ":
                    ShowString();
                    break;
                case "'":
                    MoveTextPositionToNextLine();
                    ShowString();
                    break;
                // The " operator is written as word spacing, character spacing, string. The string
                // is popped first, the two spacing values are stored, and the string is pushed
                // back so ShowString finds it on top.
                case "\"":
                    {
                        object o = _stack.Pop();
                        _tState.Tc = PopDouble();
                        _tState.Tw = PopDouble();
                        _stack.Push(o);
                        MoveTextPositionToNextLine();
                        ShowString();
                    }
                    break;

                case "CS":
                    // Choosing a colour space resets that colour to black; colour values given
                    // afterwards by SC, SCN, sc or scn are read in this space.
                    _gState.StrokeColorSpace = PopColorSpace();
                    _gState.Stroke = _brBlack;
                    break;
                case "cs":
                    _gState.FillColorSpace = PopColorSpace();
                    _gState.Fill = _brBlack;
                    break;
                case "SC":
                case "SCN":
                    // The colour operators keep the current alpha, which gs sets through /CA or
                    // /ca.
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, _gState.StrokeColorSpace);
                    break;
                case "sc":
                case "scn":
                    _gState.Fill = PopColor(_gState.Fill.Color.A, _gState.FillColorSpace);
                    break;
                case "G":
                    _gState.StrokeColorSpace = ColorSpace.Gray;
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, ColorSpace.Gray);
                    break;
                case "g":
                    _gState.FillColorSpace = ColorSpace.Gray;
                    _gState.Fill = PopColor(_gState.Fill.Color.A, ColorSpace.Gray);
                    break;
                case "RG":
                    _gState.StrokeColorSpace = ColorSpace.RGB;
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, ColorSpace.RGB);
                    break;
                case "rg":
                    _gState.FillColorSpace = ColorSpace.RGB;
                    _gState.Fill = PopColor(_gState.Fill.Color.A, ColorSpace.RGB);
                    break;
                case "K":
                    _gState.StrokeColorSpace = ColorSpace.CMYK;
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, ColorSpace.CMYK);
                    break;
                case "k":
                    _gState.FillColorSpace = ColorSpace.CMYK;
                    _gState.Fill = PopColor(_gState.Fill.Color.A, ColorSpace.CMYK);
                    break;
                // Shading pattern - ignored
                case "sh":
                    break;
                case "BI":
                    {
                        // Inline image data follows BI in the content stream itself, so it is read
                        // straight from the reader instead of from the operand stack.
                        PdfObject o = _page.ReadInlineImage(br);
                        if (o != null)
                        {
                            AddImage(o);
                        }
                    }
                    break;
                case "Do":
                    InvokeXObject();
                    break;
                // Marked content - ignored
                case "MP":
                case "DP":
                case "BMC":
                case "BDC":
                case "EMC":
                    break;
                // Compatibility - ignored
                case "BX":
                case "EX":
                    break;
            }

        }

        /// <summary>
        /// Maps 0, 1 and 2 to Flat, Round and Triangle caps; any other value leaves the current cap
        /// unchanged.
        /// </summary>
        private void SetPenCap(int value)
        {
            PenLineCap cap = _gState.StrokeLineCap;
            switch (value)
            {
                case 0:
                    cap = PenLineCap.Flat;
                    break;
                case 1:
                    cap = PenLineCap.Round;
                    break;
                case 2:
                    cap = PenLineCap.Triangle;
                    break;
            }
            _gState.StrokeLineCap = cap;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to Miter, Round and Bevel joins; any other value leaves the current join
        /// unchanged.
        /// </summary>
        private void SetPenJoin(int value)
        {
            PenLineJoin join = _gState.StrokeLineJoin;
            switch (value)
            {
                case 0:
                    join = PenLineJoin.Miter;
                    break;
                case 1:
                    join = PenLineJoin.Round;
                    break;
                case 2:
                    join = PenLineJoin.Bevel;
                    break;
            }
            _gState.StrokeLineJoin = join;
        }

        private void SetMiterLimit(double value)
        {
            _gState.StrokeMiterLimit = value;
        }

        /// <summary>
        /// Handles gs by popping the resource name and walking the page's /ExtGState dictionary.
        /// Each parameter of the matching entry, whether stored inline or as an indirect object, is
        /// applied. Every other entry is passed on with its resource name as the key, which has an
        /// effect only if that name equals one of the keys handled in SetGraphicsState(string,
        /// object). With an empty stack nothing is popped or applied.
        /// </summary>
        private void SetGraphicsState()
        {
            if (_stack.Count > 0)
            {
                // only set named graphics state parameter dictionary
                string name = _stack.Pop() as string;
                Dictionary<string, object> extGState = _page.PdfObject.GetResource("/ExtGState");
                if (extGState != null)
                {
                    foreach (string key in extGState.Keys)
                    {
                        if (key.Equals(name))
                        {
                            Dictionary<string, object> value = extGState[name] as Dictionary<string, object>;
                            if (value == null)
                            {
                                var pdfObject = extGState[name] as PdfObject;
                                value = pdfObject.Dictionary;
                            }
                            if (value != null)
                            {
                                foreach (KeyValuePair<string, object> pair in value)
                                {
                                    SetGraphicsState(pair.Key, pair.Value);
                                }
                            }
                        }
                        else
                        {
                            SetGraphicsState(key, extGState[key]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one ExtGState parameter. The value is first parsed as an invariant-culture
        /// number, and a handled key whose value does not parse is skipped. Alpha values from 0 to
        /// 1 are scaled to a byte and truncated, so 0.5 gives 127 and 1 gives 255. Cap and join
        /// values are truncated to integers.
        /// </summary>
        private void SetGraphicsState(string key, object value)
        {
            double d;
            bool ok = double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out d);
            switch (key)
            {
                // alpha constant - decimally represented value between 0-1 here
                // requires 0-255 in silverlight
                case "/CA":
                    if (ok)
                    {
                        // Only the alpha changes; red, green and blue come from the current
                        // colour.
                        Color color0 = _gState.Stroke.Color;
                        byte alpha1 = (byte)(d * 255);
                        _gState.Stroke = new SolidColorBrush(Color.FromArgb(alpha1, color0.R, color0.G, color0.B));
                    }
                    break;
                case "/ca":
                    if (ok && _gState.Fill != null)
                    {
                        Color color1 = _gState.Fill.Color;
                        byte alpha2 = (byte)(d * 255);
                        _gState.Fill = new SolidColorBrush(Color.FromArgb(alpha2, color1.R, color1.G, color1.B));
                    }
                    break;

                case "/LW":
                    if (ok)
                    {
                        _gState.StrokeThickness = d;
                    }
                    break;
                case "/LC":
                    if (ok)
                    {
                        SetPenCap((int)d);
                    }
                    break;
                case "/LJ":
                    if (ok)
                    {
                        SetPenJoin((int)d);
                    }
                    break;
                case "/ML":
                    if (ok)
                    {
                        SetMiterLimit(d);
                    }
                    break;
            }
        }

        /// <summary>
        /// Saves copies of both states. q and Q nest, and forms and widgets use the same pair of
        /// calls to keep their changes local.
        /// </summary>
        private void SaveGraphicsState()
        {
            _gsStack.Push(_gState.Clone());
            _tsStack.Push(_tState.Clone());
        }

        /// <summary>
        /// A Q with nothing saved keeps the current state instead of failing.
        /// </summary>
        private void RestoreGraphicsState()
        {
            if (_gsStack.Count > 0)
            {
                _gState = _gsStack.Pop();
            }
            if (_tsStack.Count > 0)
            {
                _tState = _tsStack.Pop();
            }
        }

        /// <summary>
        /// Pops the six cm operands and combines the new matrix with the current transformation
        /// matrix.
        /// </summary>
        private void ConcatenateTransform()
        {
            Matrix nm = PopMatrix();
            nm = Util.AppendMatrix(nm, _gState.Matrix);
            _gState.Matrix = nm;
        }

        /// <summary>
        /// Closes the current subpath by adding its first point again when the last point differs,
        /// then adds a separator; an empty path is left as it is.
        /// </summary>
        private void ClosePath()
        {
            List<Point> path = _gState.Path;
            if (path.Count > 0)
            {
                Point first = GetFirstPoint();
                if (first != path[path.Count - 1])
                {
                    AddPoints(first);
                }
                AddSubPath();
            }
        }

        /// <summary>
        /// Returns the start of the current subpath. Subpaths are divided by NaN points, and the
        /// point after the last separator wins. Example: for [A, B, NaN, C, D] the scan finds the
        /// NaN at index 2 and returns C, and with no separator it returns A. The loop stops before
        /// the last element, so a trailing separator never leads past the end.
        /// </summary>
        private Point GetFirstPoint()
        {
            List<Point> path = _gState.Path;
            Point p = path[0];
            for (int i = 1; i < path.Count - 1; i++)
            {
                if (double.IsNaN(path[i].X))
                {
                    p = path[i + 1];
                }
            }
            return p;
        }

        /// <summary>
        /// All subpaths share one point list, divided by points with NaN coordinates. No separator
        /// is added to an empty path, so the list never starts with one.
        /// </summary>
        private void AddSubPath()
        {
            if (_gState.Path.Count > 0)
            {
                _gState.Path.Add(new Point(double.NaN, double.NaN));
            }
        }

        private void AddPoints(params Point[] points)
        {
            foreach (Point p in points)
            {
                _gState.Path.Add(p);
            }
        }

        /// <summary>
        /// Pops cnt points and inserts each at the same index, so they end up in written order.
        /// Example with cnt 2 and operands P1, P2: P2 is popped and inserted first, then P1 is
        /// inserted in front of it, giving P1, P2.
        /// </summary>
        private void AddPoints(int cnt)
        {
            int index = _gState.Path.Count;
            for (int i = 0; i < cnt; i++)
            {
                Point p = PopPoint();
                _gState.Path.Insert(index, p);
            }
        }

        /// <summary>
        /// Approximates the cubic Bézier curve from the current point p0, through control points p1
        /// and p2, to p3 with ten straight segments. It samples t = 0.1, 0.2, …, 1.0 in the
        /// Bernstein form, and the last sample equals p3 up to rounding. With an empty path there
        /// is no start point, so nothing is added.
        /// </summary>
        private void AddBezier(Point p1, Point p2, Point p3)
        {
            if (_gState.Path.Count > 0)
            {
                // Interpolate Bezier curve using 10 points
                int n = 10;
                Point p0 = _gState.Path[_gState.Path.Count - 1];
                for (int i = 1; i <= n; i++)
                {
                    double t = (double)i / (double)n;
                    double u = 1 - t;
                    double x = u * u * u * p0.X + 3 * t * u * u * p1.X + 3 * t * t * u * p2.X + t * t * t * p3.X;
                    double y = u * u * u * p0.Y + 3 * t * u * u * p1.Y + 3 * t * t * u * p2.Y + t * t * t * p3.Y;
                    _gState.Path.Add(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// The re operands are x, y, width and height, popped in reverse. The rectangle becomes its
        /// own subpath of four corners, and ClosePath adds the first corner again plus a separator.
        /// Example: 10 20 30 40 re gives (10,20), (40,20), (40,60), (10,60), (10,20).
        /// </summary>
        private void AddRectangle()
        {
            double height = PopDouble();
            double width = PopDouble();
            double y = PopDouble();
            double x = PopDouble();
            AddSubPath();
            _gState.Path.Add(new Point(x, y));
            _gState.Path.Add(new Point(x + width, y));
            _gState.Path.Add(new Point(x + width, y + height));
            _gState.Path.Add(new Point(x, y + height));
            ClosePath();
        }

        /// <summary>
        /// Turns the current path into a Path element, clears the point list so the next path
        /// starts empty, and applies the current matrix and clip. Fill and stroke are set only when
        /// requested, so a fill-only path has no stroke and a stroke-only path has no fill. An
        /// empty path draws nothing.
        /// </summary>
        private void FillStrokePath(bool fill, bool stroke, FillRule rule)
        {
            if (_gState.Path.Count == 0)
            {
                return;
            }

            System.Windows.Shapes.Path p = _gState.BuildXamlPath(rule);
            _gState.Path.Clear();
            _gState.ApplyTransforms(p);

            if (fill)
            {
                p.Fill = _gState.Fill;
            }
            if (stroke)
            {
                p.Stroke = _gState.Stroke;
                foreach (var obj in _gState.StrokeDashArray)
                {
                    double d = (double)obj;
                    p.StrokeDashArray.Add(d);
                }
                p.StrokeDashOffset = _gState.StrokeDashOffset;

                // scale is the length of the matrix's first row, its horizontal scale. Keeping the
                // thickness at least 1/scale makes thin lines about one unit wide in the space the
                // matrix maps to. Example: M11 = 2 and M12 = 0 give scale 2, so a zero-width line
                // is drawn 0.5 units thick.
                Matrix m = (p.RenderTransform as MatrixTransform).Matrix;
                double scale = Math.Sqrt(m.M11 * m.M11 + m.M12 * m.M12);
                p.StrokeThickness = Math.Max(1 / scale, _gState.StrokeThickness);

                p.StrokeStartLineCap = p.StrokeEndLineCap = _gState.StrokeLineCap;
                p.StrokeLineJoin = _gState.StrokeLineJoin;
                p.StrokeMiterLimit = _gState.StrokeMiterLimit;
            }
            _gState.Canvas.Children.Add(p);
        }

        private void SetCharSpacing()
        {
            _tState.Tc = PopDouble();
        }

        private void SetWordSpacing()
        {
            _tState.Tw = PopDouble();
        }

        private void SetHorizontalTextScaling()
        {
            _tState.Th = PopDouble();
        }

        private void SetTextLeading()
        {
            _tState.Tl = PopDouble();
        }

        /// <summary>
        /// The Tf operands are the font name and then the size, so the size is on top and popped
        /// first.
        /// </summary>
        private void SetTextFontAndSize()
        {
            _tState.Tfs = PopDouble();
            string name = _stack.Pop().ToString();
            _tState.FontObject = _page.GetFont(name);
        }

        private void SetTextRenderingMode()
        {
            // Mode 3 hides the text; ShowString handles it.
            _tState.Tr = (int)PopDouble();
        }


        private void SetTextRise()
        {
            _tState.Trise = PopDouble();
        }

        /// <summary>
        /// Td and TD move to a new line start by offsetting the line matrix by (tx, ty), and TD
        /// also sets the leading to −ty. The result becomes both the text and the line matrix, and
        /// the current block and offset reset.
        /// </summary>
        private void MoveTextPosition(bool setLeading)
        {
            double ty = PopDouble();
            double tx = PopDouble();
            if (setLeading)
            {
                _tState.Tl = -ty;
            }
            Matrix tm = new Matrix();
            tm.OffsetX = tx;
            tm.OffsetY = ty;
            tm = Util.AppendMatrix(tm, _tState.Tlm);
            SetTextMatrix(tm);
        }

        /// <summary>
        /// T* works like Td with (0, −leading): both operands are pushed and the normal move pops
        /// them. Example: a leading of 12 pushes 0 and −12, which moves the line down by 12 units.
        /// </summary>
        private void MoveTextPositionToNextLine()
        {
            _stack.Push(0);
            _stack.Push(-_tState.Tl);
            MoveTextPosition(false);
        }

        private void SetTextMatrix()
        {
            SetTextMatrix(PopMatrix());
        }

        /// <summary>
        /// A new text matrix starts a new run. The current block is forgotten so the next string is
        /// not placed after it, and the offset along the line goes back to zero.
        /// </summary>
        private void SetTextMatrix(Matrix m)
        {
            _tState.Tlm = _tState.Tm = m;
            _textBlock = null;
            _tState.Offset = 0;
        }

        /// <summary>
        /// Shows the string operand of Tj, ' or ", or the array operand of TJ. A byte string is
        /// decoded through the text state and shown as one piece. In fast mode an array is joined
        /// into one string and its numeric adjustments are dropped. Otherwise each string part
        /// becomes its own block and each number lowers Offset by number/1000, so −250 adds 0.25. A
        /// lone ")" operand is skipped.
        /// </summary>
        private void ShowString()
        {
            object o = _stack.Pop();
            if (o is string && o.ToString().Equals(")"))
            {
                return;
            }
            byte[] buf = o as byte[];
            if (buf != null)
            {
                ShowString(_tState.GetString(buf));
                return;
            }

            if(_page.Parser.FastMode)
            {
                // The joined text is bracketed by one parenthesis on each side; with no usable
                // parts the result is an empty string.
                StringBuilder b = new StringBuilder("(");
                List<object> list = o as List<object>;
                foreach(object obj in list)
                {
                    buf = obj as byte[];
                    if(buf != null)
                    {
                        b.Append(_tState.GetString(buf));
                    }
                    else if(obj is string)
                    {
                        string s = obj as string;
                        if(s.StartsWith("("))
                        {
                            b.Append( PdfParser.UnquoteString(s));
                        }
                    }
                }
                b.Append(")");
                // The parts are decoded already, so only the parentheses come off.
                ShowString(b.ToString(1, b.Length - 2));
                return;
            }

            List<object> l = o as List<object>;
            foreach (object o2 in l)
            {
                byte[] b = o2 as byte[];
                if (b != null)
                {
                    ShowString(_tState.GetString(b));
                    continue;
                }
                if (o2 is string)
                {
                    string s = o2 as string;
                    if (s.StartsWith("("))
                    {
                        string s2 = PdfParser.UnquoteString(s);
                        ShowString(s2);
                        continue;
                    }
                    double d;
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    {
                        _tState.Offset -= d / 1000;
                        continue;
                    }
                }
            }

        }


        /// <summary>
        /// Places one string as a new TextBlock after the previous one on the same line. The
        /// previous block is measured, and its width (its height for vertical text) divided by 1000
        /// is added to Offset. A leading space adds word spacing before the block, and a trailing
        /// space adds it after, but only for strings longer than one character. The block comes
        /// from the text state, takes the fill colour and current matrix, is reported to the
        /// parser, added to the canvas and indexed at the running character position.
        /// </summary>
        private void ShowString(string text)
        {
            if (_textBlock != null)
            {
                if (_tState.IsVerticalEncoding())
                {
                    _textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    _tState.Offset += _textBlock.DesiredSize.Height / 1000;
                }
                else
                {
                    _textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    _tState.Offset += _textBlock.DesiredSize.Width / 1000;
                }
                _textBlock = null;
            }

            if (text.StartsWith(" "))
            {
                _tState.Offset += _tState.Tw;
            }

            _textBlock = _tState.GetTextBlock();

            if (_tState.IsVerticalEncoding())
            {
                // to render text top to bottom (eg. Japanese)
                StringBuilder b = new StringBuilder();
                // Each character becomes its own line, and BlockLineHeight with a line height of 1
                // stacks the lines tightly.
                foreach (char c in text)
                {
                    if (b.Length > 0)
                    {
                        b.Append('\n');
                    }
                    b.Append(c);
                }
                _textBlock.Text = b.ToString();
                _textBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                _textBlock.LineHeight = 1;
            }
            else
            {
                // Character spacing at or below 0.01 sets the text directly; larger spacing is
                // imitated by a run of spaces after each character.
                if (_tState.Tc <= 0.01)
                {
                    _textBlock.Text = text;
                }
                else
                {
                    // The measured width of one space, divided by 1000 as for block widths, is
                    // compared with Tc. ratio says how many such spaces the spacing needs, and it
                    // is spread over numSpaces spaces, each at font size ratio / numSpaces.
                    // Example: Tc 0.25 and a space width of 0.1 give ratio 2.5, numSpaces 3 and a
                    // font size of about 0.83.
                    _textBlock.Text = " ";
                    _textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    double writtenSpaceWidth = _textBlock.DesiredSize.Width / 1000;

                    _textBlock.Inlines.Clear();

                    double ratio = _tState.Tc / writtenSpaceWidth;
                    int numSpaces = 1 + (int)ratio;
                    string spaces = new string(' ', numSpaces);
                    double fontSize = ratio / numSpaces;

                    foreach (char c in text)
                    {
                        _textBlock.Inlines.Add(new Run { Text = c.ToString() });
                        _textBlock.Inlines.Add(new Run { Text = spaces, FontSize = fontSize });
                    }
                }
            }

            // Rendering mode 3 is invisible text: the block still goes on the canvas and into the
            // index, but with no foreground. With a null fill the foreground is left as created.
            if (_tState.Tr == 3)
            {
                _textBlock.Foreground = null;
            }
            else if (_gState.Fill != null)
            {
                _textBlock.Foreground = _gState.Fill;
            }

            _gState.ApplyTransforms(_textBlock);

            _page.Parser.OnTextBlockAdded(_textBlock);

            _gState.Canvas.Children.Add(_textBlock);
            _textBlockIndex[_textBlock] = _textIndex;
            // The next string's index starts right after this string's characters.
            _textIndex += text.Length;

            if (text.Length > 1 && text.EndsWith(" "))
            {
                _tState.Offset += _tState.Tw;
            }
        }

        /// <summary>
        /// Pops a colour space name. The three device names map directly. Any other name is looked
        /// up in the page's /ColorSpace resources, whose value is an array led by the family name.
        /// /CalGray and /CalRGB map to their device counterparts, /ICCBased picks by its component
        /// count /N (1, 3 or 4), /Lab counts as RGB and /Separation as a tint. Anything else,
        /// including an ICCBased count not listed, gives Unsupported.
        /// </summary>
        private ColorSpace PopColorSpace()
        {
            string name = (string)_stack.Pop();
            switch (name)
            {
                case "/DeviceGray":
                    return ColorSpace.Gray;
                case "/DeviceRGB":
                    return ColorSpace.RGB;
                case "/DeviceCMYK":
                    return ColorSpace.CMYK;
            }
            Dictionary<string, object> colorSpace = _page.PdfObject.GetResource("/ColorSpace");
            if (colorSpace == null)
            {
                return ColorSpace.Unsupported;
            }
            if (!colorSpace.ContainsKey(name))
            {
                return ColorSpace.Unsupported;
            }
            // The entry may be an indirect reference, so it is resolved before use.
            List<object> list = PdfObject.Dereference(colorSpace[name]) as List<object>;
            if (list == null)
            {
                return ColorSpace.Unsupported;
            }
            switch ((string)list[0])
            {
                case "/CalGray":
                    return ColorSpace.Gray;
                case "/CalRGB":
                    return ColorSpace.RGB;
                case "/ICCBased":
                    PdfObject o = (PdfObject)list[1];
                    switch (o.GetString("/N"))
                    {
                        case "1":
                            return ColorSpace.Gray;
                        case "3":
                            return ColorSpace.RGB;
                        case "4":
                            return ColorSpace.CMYK;
                    }
                    break;
                case "/Lab":
                    return ColorSpace.RGB;
                case "/Separation":
                    return ColorSpace.Separation;
            }
            return ColorSpace.Unsupported;
        }

        /// <summary>
        /// Builds a brush from the colour operands on the stack for the given space, keeping the
        /// given alpha. Components are popped last-first, so RGB pops blue, then green, then red,
        /// and CMYK pops black first. A new Color starts with zero red, green and blue, so a failed
        /// or short pop, or the Unsupported space, leaves black at the given alpha.
        /// </summary>
        private SolidColorBrush PopColor(byte alpha, ColorSpace colorSpace)
        {
            Color c = new Color();
            c.A = alpha;

            double d;
            switch (colorSpace)
            {
                case ColorSpace.Gray:
                    if (TryPopDouble(out d))
                    {
                        c.R = c.G = c.B = (byte)(d * 255);
                    }
                    break;
                case ColorSpace.RGB:
                    {
                        double blu, grn, red;
                        if (TryPopDouble(out blu) && TryPopDouble(out grn) && TryPopDouble(out red))
                        {
                            c.R = (byte)(red * 255);
                            c.G = (byte)(grn * 255);
                            c.B = (byte)(blu * 255);
                        }
                    }
                    break;
                case ColorSpace.CMYK:
                    {
                        double blk, cyan, magenta, yellow;
                        if (TryPopDouble(out blk) && TryPopDouble(out yellow) && TryPopDouble(out magenta) && TryPopDouble(out cyan))
                        {
                            // Each channel is (1 − component)·(1 − black), written out as
                            // component·(black − 1) + 1 − black. Example: cyan 0.5 and black 0.2
                            // give 0.5·(−0.8) + 0.8 = 0.4, so red is 102.
                            c.R = (byte)((cyan * (blk - 1) + 1 - blk) * 255);
                            c.G = (byte)((magenta * (blk - 1) + 1 - blk) * 255);
                            c.B = (byte)((yellow * (blk - 1) + 1 - blk) * 255);
                        }
                    }
                    break;
                case ColorSpace.Separation:
                    if (TryPopDouble(out d))
                    {
                        // The tint is inverted like ink on paper: 0 gives white (255) and 1 gives
                        // black (0).
                        c.R = c.G = c.B = (byte)((1 - d) * 255);
                    }
                    break;
            }
            return new SolidColorBrush(c);
        }

        /// <summary>
        /// Handles Do by popping the XObject name and looking it up in the current resources, which
        /// are the form's while a form is running. An image is drawn and a form has its content
        /// run; other subtypes and unknown names are ignored. Nothing is popped when the resources
        /// lack an /XObject dictionary or the stack is empty.
        /// </summary>
        private void InvokeXObject()
        {
            Dictionary<string, object> xObject = _page.PdfObject.GetResource("/XObject");
            if (xObject == null)
            {
                return;
            }
            else if (_stack.Count < 1)
            {
                return;
            }
            PdfObject resource = null;
            string name = _stack.Pop() as string;
            object o = null;
            if (xObject.TryGetValue(name, out o))
            {
                resource = o as PdfObject;
            }

            if (resource == null)
            {
                return;
            }

            // Comparing the looked-up value with the string literal through Equals means a missing
            // /Subtype matches neither branch.
            if (Equals(resource.GetValue("/Subtype"), "/Image"))
            {
                AddImage(resource);
            }
            else if (Equals(resource.GetValue("/Subtype"), "/Form"))
            {
                AddForm(resource);
            }
        }

        /// <summary>
        /// Decodes an image once and caches the result on the object, so repeated Do calls reuse
        /// it. If decoding fails, a placeholder is shown and nothing is cached, so the next use
        /// tries again. /ImageMask, or its inline short form /IM, selects stencil drawing, and a
        /// soft mask (/SMask) that decodes becomes the element's opacity mask.
        /// </summary>
        private void AddImage(PdfObject xObject)
        {
            ImageSource bi = xObject.ImageSource;
            if (bi == null)
            {
                bi = PdfImageDecoder.GetImage(_page.PdfObject.GetResource("/ColorSpace"), xObject);
                if (bi == null)
                {
                    bi = PdfImageDecoder.ImageNotAvailable;
                }
                else
                {
                    xObject.ImageSource = bi;
                }
            }

            FrameworkElement i = CreateImageElement(bi, Equals(xObject.GetValue("/ImageMask") ?? xObject.GetValue("/IM"), "true"));
            _gState.Canvas.Children.Add(i);

            PdfObject smask = xObject.GetPdfObject("/SMask");
            if (smask != null)
            {
                ImageSource mask = GetBitmapImageMask(smask);
                if (mask != null)
                {
                    i.OpacityMask = new ImageBrush { ImageSource = mask };
                }
            }
        }

        /// <summary>
        /// Runs a form XObject's content as if it were inline. The state is saved, /Matrix is
        /// combined with the current matrix and the clip is set to /BBox. The content then runs
        /// with the page's object replaced by the form, so lookups through _page.PdfObject use the
        /// form's resources, and finally the state is restored. The content runs to its end with no
        /// time limit, even inside a time-limited page slice.
        /// </summary>
        private void AddForm(PdfObject xObject)
        {
            // a form that is already being drawn is not entered again
            if (!_formsInProgress.Add(xObject))
            {
                return;
            }
            try
            {
                SaveGraphicsState();

                // /Matrix holds six numbers a b c d e f, in the same order as the Matrix
                // constructor's arguments.
                List<object> fm = xObject.GetValue("/Matrix") as List<object>;
                if (fm != null)
                {
                    _gState.Matrix = Util.AppendMatrix(
                        new Matrix(Util.ParseDouble(fm[0]), Util.ParseDouble(fm[1]), Util.ParseDouble(fm[2]), Util.ParseDouble(fm[3]), Util.ParseDouble(fm[4]), Util.ParseDouble(fm[5])),
                        _gState.Matrix);
                }

                List<object> bb = xObject.GetValue("/BBox") as List<object>;
                double left = Util.ParseDouble(bb[0]);
                double bottom = Util.ParseDouble(bb[1]);
                double right = Util.ParseDouble(bb[2]);
                double top = Util.ParseDouble(bb[3]);
                // The bounding box is traced as a closed rectangle in form space and turned into
                // the clip; the points are then cleared so they are never painted.
                _gState.Path.Add(new Point(left, bottom));
                _gState.Path.Add(new Point(left, top));
                _gState.Path.Add(new Point(right, top));
                _gState.Path.Add(new Point(right, bottom));
                _gState.Path.Add(new Point(left, bottom));
                _gState.Path.Add(new Point(left, bottom));

                _gState.SetClippingPath(FillRule.Nonzero);
                _gState.Path.Clear();

                PdfObject temp = _page.PdfObject;
                // While the form runs, the previous object becomes its PageParentForXObject, and
                // both values are put back afterwards.
                PdfObject xobjectParent = xObject.PageParentForXObject;
                _page.PdfObject = xObject;
                xObject.PageParentForXObject = temp;

                byte[] buf = PdfPage.GetContentData(xObject);
                MemoryStream reader = new MemoryStream(buf);
                RunLoop(new BinaryReader(reader, Encoding.Default), TimeSpan.Zero);

                _page.PdfObject = temp;
                xObject.PageParentForXObject = xobjectParent;

                RestoreGraphicsState();
            }
            finally
            {
                // Removing the form in finally lets the same form be drawn again later, even after
                // a failure.
                _formsInProgress.Remove(xObject);
            }
        }

        /// <summary>
        /// PDF images fill the unit square of the current matrix, so the element is 1 by 1. The
        /// flip (1, 0, 0, −1, 0, 1) moves the image's top row to y = 1, which is the top in the
        /// page's y-up space, so the picture is not shown upside down. An image mask is drawn as a
        /// rectangle in the current fill colour, visible only where the mask image is opaque.
        /// </summary>
        private FrameworkElement CreateImageElement(ImageSource src, bool isImageMask)
        {
            FrameworkElement fe;

            if (isImageMask)
            {
                fe = new Rectangle { OpacityMask = new ImageBrush { ImageSource = src }, Fill = _gState.Fill };
            }
            else
            {
                fe = new Image { Stretch = Stretch.Fill, Source = src };
            }

            fe.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            fe.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            fe.Width = fe.Height = 1;

            Matrix m = new Matrix(1, 0, 0, -1, 0, 1);
            fe.RenderTransform = new MatrixTransform { Matrix = m };

            _gState.ApplyTransforms(fe);
            return fe;
        }

        /// <summary>
        /// Returns an int operand as it is and parses any other operand from its text.
        /// </summary>
        private int PopInt()
        {
            object o = _stack.Pop();
            if (o is int)
            {
                return (int)o;
            }
            return int.Parse(o.ToString());
        }

        private double PopDouble()
        {
            object o = _stack.Pop();
            return Util.ParseDouble(o);
        }

        /// <summary>
        /// Returns false on an empty stack instead of throwing, which lets PopColor cope with fewer
        /// operands than the colour space needs.
        /// </summary>
        private bool TryPopDouble(out double d)
        {
            d = 0;
            if (_stack.Count <= 0)
            {
                return false;
            }
            return Util.TryParseDouble(_stack.Pop(), out d);
        }

        /// <summary>
        /// The operands are x and then y, so y is on top.
        /// </summary>
        private Point PopPoint()
        {
            double y = PopDouble();
            double x = PopDouble();
            return new Point(x, y);
        }

        /// <summary>
        /// The operands a b c d e f come off with f first, and they fill M11, M12, M21, M22,
        /// OffsetX and OffsetY in that order.
        /// </summary>
        private Matrix PopMatrix()
        {
            double o6 = PopDouble();
            double o5 = PopDouble();
            double o4 = PopDouble();
            double o3 = PopDouble();
            double o2 = PopDouble();
            double o1 = PopDouble();
            return new Matrix { M11 = o1, M12 = o2, M21 = o3, M22 = o4, OffsetX = o5, OffsetY = o6 };
        }

        /// <summary>
        /// Only a soft mask of subtype /Image is decoded; anything else, or a failed decode, yields
        /// null and leaves the image unmasked.
        /// </summary>
        private ImageSource GetBitmapImageMask(PdfObject maskObject)
        {
            if (maskObject != null && Equals(maskObject.GetValue("/Subtype"), "/Image"))
            {
                ImageSource mask = PdfImageDecoder.GetImageMask(maskObject);
                if (mask != null)
                {
                    return mask;
                }
            }
            return null;
        }
    }
}
