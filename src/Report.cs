/*
 * Lays out and draws simple printed reports with System.Drawing. BaseElement trees of text cells,
 * check boxes, rows and columns are sized with HintSize and drawn with Print; each container
 * places its children one after another, then draws optional middle and outer borders. Styles are
 * "key:value" pairs separated by semicolons, and font family, size, style and border widths fall
 * back to the parent when a node leaves them unset. A second tree of Element and LineString nodes
 * is read from an XML file, taking styles from style attributes and named ReportData classes, and
 * placing nodes relative to their parent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.IO;
using CMN;

/// <summary>
/// Holds named style strings that XML class attributes refer to. An unknown name gives an empty
/// string, which ApplyStyle ignores.
/// </summary>
public class ReportData
{
    private Dictionary<string,string> classes_ = new Dictionary<string,string>();
    public string DefaultStyle = "";
    public string GetClass(string c)
    {
        return (classes_.ContainsKey(c)) ? classes_[c] : "";
    }
    public void Clear()
    {
        classes_.Clear();
        DefaultStyle = "";
    }
}
/// <summary>
/// Base of the drawn layout tree. parent_ is set by Add and lets style lookups climb to ancestors,
/// while maxSize and minSize bound the measured size, with 0 meaning no bound.
/// </summary>
public abstract class BaseElement
{
    private string style_ = "";
    public SizeF Size = new SizeF(0,0);
    protected BaseElement parent_ = null;
    protected List<BaseElement> children_ = new List<BaseElement>();
    private Dictionary<string, string> values_ = new Dictionary<string, string>();
    public SizeF maxSize = new SizeF(0,0);
    public SizeF minSize = new SizeF(0,0);

    public BaseElement()
    {
    }
    public BaseElement(string style)
    {
        Style = style;
        ApplyStyle(style);
    }
    public Brush DrawBrush
    {
        get
        {
            return Brushes.Black;
        }
    }
    public string Style
    {
        get
        {
            return style_;
        }
        set
        {
            style_ = value;
            // Clearing before parsing means a new style replaces every earlier key rather than
            // merging with them.
            values_.Clear();
            ApplyStyle(style_);
        }
    }
    public BaseElement Add(BaseElement el)
    {
        // Linking the parent is what lets the child inherit fonts and border widths.
        el.parent_ = this;
        children_.Add(el);
        return el;
    }
    public StringElement Add(string s)
    {
        StringElement e = new StringElement(s);
        Add(e);
        return e;
    }
    public StringElement Add(string s, string style)
    {
        StringElement e = new StringElement(s);
        e.Style = style;
        Add(e);
        return e;
    }
    public StringElement Add(string s, string style, float width)
    {
        StringElement e = new StringElement(s);
        e.Style = style;
        // Setting both bounds pins the cell width: HintMaxSize caps the measure at it, and
        // HintSize raises a narrower result to it.
        e.maxSize.Width = width;
        e.minSize.Width = width;
        Add(e);
        return e;
    }
    public CheckElement Add(bool s)
    {
        CheckElement e = new CheckElement(s);
        Add(e);
        return e;
    }
    public List<BaseElement> Children
    {
        get
        {
            return children_;
        }
    }
    /// <summary>
    /// Merges entries into the current values without clearing them. Later keys win, entries
    /// without a colon are skipped, and only the text between the first and second colon is kept.
    /// For "fontSize:12;align:right" the values become fontSize=12 and align=right.
    /// </summary>
    public void ApplyStyle(string style)
    {            
        if (style != null && style.Length > 0)
        {
            string[] p = style.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string ss in p)
            {
                string[] pp = ss.Split(new char[] { ':' }, StringSplitOptions.None);
                if (pp.Length > 1) values_[pp[0]] = pp[1];
            }
        }
    }
    public string getString(string name)
    {
        return (values_.ContainsKey(name)) ? values_[name] : null;
    }
    public bool Has(string name)
    {
        return values_.ContainsKey(name);
    }
    public FontStyle FontStyle
    {
        get
        {
            FontStyle fs = FontStyle.Regular;
            if (values_.ContainsKey("fontStyle"))
            {
                // Only bold and italic are recognized, case-insensitively. Any other value gives
                // Regular and does not fall back to the parent.
                switch (values_["fontStyle"].ToLower())
                {
                    case "bold":
                        fs = FontStyle.Bold;
                        break;
                    case "italic":
                        fs = FontStyle.Italic;
                        break;
                }
            }else if( parent_ != null )
            {
                fs = parent_.FontStyle;
            }
            return fs;
        }
    }
    public Font Font
    {
        get
        {
            // Builds a new Font on each read, so callers dispose it, as the using blocks below do.
            return new Font(FontFamilyName, FontSize, FontStyle);
        }
    }
    public string FontFamilyName
    {
        get
        {
            // Defaults apply only at the root; a child without its own value takes the parent's
            // resolved one.
            string ff = "Tahoma";
            if (values_.ContainsKey("fontFamily"))
            {
                ff = values_["fontFamily"];
            }
            else if (parent_ != null)
            {
                ff = parent_.FontFamilyName;
            }
            return ff;
        }
    }
    public float FontSize
    {
        get
        {
            float sz = 10;
            if (values_.ContainsKey("fontSize"))
            {
                sz = Global.ToSingle(values_["fontSize"]);
            }
            else if (parent_ != null)
            {
                sz = parent_.FontSize;
            }
            return sz;
        }
    }
    public float MiddleBorderWidth
    {
        get
        {
            float w = 0;
            if (values_.ContainsKey("border-middle"))
            {
                w = Global.ToSingle(values_["border-middle"]);
            }
            // Unlike the font lookups, a width of 0 also falls through to the parent, so a child
            // cannot turn off an inherited border by setting 0.
            if (w == 0 && parent_ != null)
            {
                w = parent_.MiddleBorderWidth;
            }
            return w;
        }
    }
    public float OuterBorderWidth
    {
        get
        {
            float w = 0;
            if (values_.ContainsKey("border-outer"))
            {
                w = Global.ToSingle(values_["border-outer"]);
            }
            if (w == 0 && parent_ != null)
            {
                w = parent_.OuterBorderWidth;
            }
            return w;
        }
    }
    /// <summary>
    /// HintSize measures without drawing. Print draws inside rec and reports the rectangle it used
    /// through real, which containers use to advance to the next child.
    /// </summary>
    public abstract SizeF HintSize(Graphics g, SizeF area);
    public abstract void Print(Graphics g, RectangleF rec, ref RectangleF real);
    /// <summary>
    /// Clamps the offered area to maxSize wherever that is positive. With an area of 100x50 and
    /// maxSize 30x0, the result is 30x50.
    /// </summary>
    public SizeF HintMaxSize(SizeF layoutArea)
    {
        SizeF res = new SizeF(layoutArea);
        if (maxSize.Width > 0 && maxSize.Width < res.Width) res.Width = maxSize.Width;
        if (maxSize.Height > 0 && maxSize.Height < res.Height) res.Height = maxSize.Height;
        return res;
    }
}

public class CheckElement : BaseElement
{
    public bool Checked { get { return checked_; } }
    private bool checked_ = false;

    public CheckElement(bool b)
    {
        checked_ = b;
    }
    public override void Print(Graphics g, RectangleF rec, ref RectangleF real)
    {
        // Draws a centered V when checked or a blank otherwise, framed by a thin box the size
        // HintSize returns.
        SizeF area = HintSize(g, rec.Size);
        // Forces bold on every call, overwriting any fontStyle from the element's style, before
        // Font is read.
        ApplyStyle("fontStyle:bold");
        string s = (checked_) ? "V" : " "; 
        StringFormat fmt = new StringFormat();
        fmt.Alignment = StringAlignment.Center;
        RectangleF display = new RectangleF(rec.Location, area);
        using (Font font = Font)
            g.DrawString(s, font, DrawBrush, display, fmt );
        using (Pen pe = new Pen(DrawBrush, 0.01f))
            g.DrawRectangle(pe, display.X, display.Y, display.Width, display.Height);
        real = new RectangleF(display.Location, display.Size);
    }
    public override SizeF HintSize(Graphics g, SizeF area)
    {
        SizeF hmaxsz = HintMaxSize(area);
        ApplyStyle("fontStyle:bold");
        string s = (checked_) ? "V" : " ";
        StringFormat fmt = new StringFormat();
        fmt.Alignment = StringAlignment.Center;
        SizeF res;
        using (Font font = Font)
            res = g.MeasureString(s, font, hmaxsz, fmt );
        // The width is set to the measured line height so the box is square before the min bounds
        // apply; a measure of 8x12 becomes 12x12.
        res.Width = res.Height;
        if (minSize.Width != 0 && minSize.Width > res.Width)
        {
            res.Width = minSize.Width;
        }
        if (minSize.Height != 0 && minSize.Height > res.Height)
        {
            res.Height = minSize.Height;
        }
        return res;
    }
}
public class StringElement : BaseElement
{
    public string Text { get { return text_; } }
    private string text_ = "";
    public StringElement(string text)
    {
        text_ = text;
    }
    public override void Print(Graphics g, RectangleF rec, ref RectangleF real)
    {
        RectangleF real_rec = new RectangleF(rec.X, rec.Y, rec.Width, rec.Height);
        // The text is measured against the offered size and drawn at its top-left corner, and the
        // measured size is what the parent sees as used.
        SizeF area = HintSize(g, real_rec.Size);
        using (Font font = Font)
            g.DrawString(text_, font, DrawBrush, new RectangleF(real_rec.Location, area), Format);
        real = new RectangleF(real_rec.Location, area);
    }
    public override SizeF HintSize(Graphics g, SizeF area)
    {
        SizeF hmaxsz = HintMaxSize(area);
        SizeF res;
        using (Font font = Font)
            res = g.MeasureString(text_, font, hmaxsz, Format);
        // minSize only widens or heightens the measured text; it never shrinks it.
        if (minSize.Width != 0 && minSize.Width > res.Width)
        {
            res.Width = minSize.Width;
        }
        if (minSize.Height != 0 && minSize.Height > res.Height)
        {
            res.Height = minSize.Height;
        }
        return res;
    }
    public StringFormat Format
    {
        get
        {
            StringFormat fmt = new StringFormat();
            // Alignment names are matched case-sensitively. Unmatched or missing values leave
            // StringFormat's default near alignment.
            if (Has("align"))
            {
                switch (getString("align"))
                {
                    case "far":
                    case "right":
                        fmt.Alignment = StringAlignment.Far;
                        break;
                    case "near":
                    case "left":
                        fmt.Alignment = StringAlignment.Near;
                        break;
                    case "center":
                        fmt.Alignment = StringAlignment.Center;
                        break;
                }
            }
            return fmt;
        }
    }
}
public class RowElement : BaseElement
{
    /// <summary>
    /// A gap is left after each child, including the last, so the row's width carries one trailing
    /// gap.
    /// </summary>
    public float space = 0.1f;
    public RowElement()
    {
    }
    public override void Print(Graphics g, RectangleF rec, ref RectangleF real)
    {
        SizeF hmaxsz = HintMaxSize(rec.Size);

        float maxW = 0;
        float maxH = 0;
        float x = 0;
        float y = 0;
        List<float> middleBorders = new List<float>();
        // Children go left to right, each offered the width left after the previous ones. x moves
        // by the width the child really used plus space, and a divider is recorded at the middle
        // of each gap. With widths 2 and 3 and space 0.1, dividers fall at 2.05 and 5.15 and the
        // row is 5.2 wide.
        foreach (BaseElement ch in children_)
        {
            RectangleF t = new RectangleF();
            ch.Print(g, new RectangleF(x + rec.X, y + rec.Y, rec.Width - x, rec.Height - y), ref t);
            x += t.Width + space;
            middleBorders.Add(x - space/2);
            if (t.Height > maxH) maxH = t.Height;
        }
        if (minSize.Width > x)
        {
            x = minSize.Width;
        }
        if (minSize.Height > maxH)
        {
            maxH = minSize.Height;
        }
        real = new RectangleF( rec.Location, new SizeF(x, maxH));
        float mborder = MiddleBorderWidth;
        if( mborder > 0 )
        {
            // Divider positions are offsets from the row's left edge, so the row's Left is added
            // back.
            float xx = real.Left;
            using (Pen pe = new Pen(DrawBrush, mborder))
            for (int z = 0; z < middleBorders.Count-1; z++) // last border must be out of area
            {
                float xp = middleBorders[z];
                g.DrawLine(pe, new PointF(xx + xp, real.Top), new PointF(xx + xp, real.Bottom));
            }
        }
        mborder = OuterBorderWidth;
        // The outer frame encloses the whole used rectangle, including the trailing gap and min
        // sizes.
        if (mborder > 0)
        {
            using (Pen pe = new Pen(DrawBrush, mborder))
                g.DrawRectangle(pe, real.X, real.Y, real.Width, real.Height);
        }
    }
    /// <summary>
    /// Mirrors Print without drawing: each child is measured against the width still free, widths
    /// plus gaps are summed, and the tallest child sets the height.
    /// </summary>
    public override SizeF HintSize(Graphics g, SizeF area)
    {
        SizeF hmaxsz = HintMaxSize(area);
        float s = 0;
        float maxH = 0;
        foreach (BaseElement ch in children_)
        {
            SizeF w = ch.HintSize(g, new SizeF( hmaxsz.Width - s, hmaxsz.Height ));
            s += w.Width + space;
            if (w.Height > maxH) maxH = w.Height;
        }
        if (minSize.Width > s)
        {
            s = minSize.Width;
        }
        if (minSize.Height > maxH)
        {
            maxH = minSize.Height;
        }
        return new SizeF(s, maxH);
    }
}
/// <summary>
/// Vertical counterpart of RowElement: children stack downward, the widest sets the width, and
/// dividers are horizontal lines at the middle of each gap.
/// </summary>
public class ColumnElement : BaseElement
{
    public float space = 0.1f;
    public ColumnElement()
    {
    }
    public override void Print(Graphics g, RectangleF rec, ref RectangleF real)
    {
        SizeF area = HintSize(g, rec.Size);
        SizeF hmaxsz = HintMaxSize(rec.Size);

        float maxW = 0;
        float maxH = 0;
        float x = 0;
        float y = 0;
        List<float> middleBorders = new List<float>();
        // With child heights 1 and 2 and space 0.1, y becomes 1.1 then 3.2, dividers fall at 1.05
        // and 3.15, and the column is 3.2 high.
        foreach (BaseElement ch in children_)
        {
            RectangleF t = new RectangleF();
            ch.Print(g, new RectangleF(x + rec.X, y + rec.Y, rec.Width - x, rec.Height - y), ref t);
            y += t.Height + space;
            middleBorders.Add(y - space/2);
            if (t.Width > maxW) maxW = t.Width;
        }
        if (minSize.Width > maxW)
        {
            maxW = minSize.Width;
        }
        if (minSize.Height > y)
        {
            y = minSize.Height;
        }
        real = new RectangleF(rec.Location, new SizeF(maxW, y));
        float mborder = MiddleBorderWidth;
        if (mborder > 0)
        {
            float yy = real.Top;
            using (Pen pe = new Pen(DrawBrush, mborder))
            for (int z = 0; z < middleBorders.Count-1; z++) // last border must be out of area
            {
                float yp = middleBorders[z];
                g.DrawLine(pe, new PointF(real.Left, yy + yp), new PointF(real.Right, yy + yp));
            }
        }
        mborder = OuterBorderWidth;
        if (mborder > 0)
        {
            using (Pen pe = new Pen(DrawBrush, mborder))
                g.DrawRectangle(pe, real.X, real.Y, real.Width, real.Height);
        }
    }
    public override SizeF HintSize(Graphics g, SizeF area)
    {
        SizeF hmaxsz = HintMaxSize(area);
        float s = 0;
        float maxW = 0;
        foreach (BaseElement ch in children_)
        {
            // Each child is offered the height left after those above it.
            SizeF size = ch.HintSize(g, new SizeF(hmaxsz.Width, hmaxsz.Height-s));
            s += size.Height+space;
            if (size.Width > maxW) maxW = size.Width;
        }
        if (minSize.Width > maxW)
        {
            maxW = minSize.Width;
        }
        if (minSize.Height > s)
        {
            s = minSize.Height;
        }
        return new SizeF(maxW, s);
    }
}

/// <summary>
/// Node of the XML-loaded report tree. values_ holds parsed style keys, and cursorX_ and cursorY_
/// give the position used when no x or y key is set.
/// </summary>
public class Element
{
    private string name_ = "";
    private string style_ = "";
    private string member_ = "";
    private string className_ = "";
    private Dictionary<string, string> values_ = new Dictionary<string, string>();
    public RectangleF rect_ = new RectangleF(0,0,0,0);
    private Element parent_ = null;
    private List<Element> children_ = new List<Element>();
    private float cursorX_ = 0;
    private float cursorY_ = 0;

    public Element(string style)
    {
        ApplyStyle(style);
    }
    public Element(Element parent)
    {
        parent_ = parent;
    }
    /// <summary>
    /// Keeps the style string without parsing it, so values_ stays empty until ApplyStyle or
    /// ReadXML runs.
    /// </summary>
    public Element(Element parent, string style, string member)
    {
        parent_ = parent;
        style_ = style;
        member_ = member;
    }
    public void ApplyStyle(string style)
    {
        if (style != null && style.Length > 0)
        {
            string[] p = style.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string ss in p)
            {
                string[] pp = ss.Split(new char[] { ':' }, StringSplitOptions.None);
                if (pp.Length > 1) values_[pp[0]] = pp[1];
            }
        }
    }
    /// <summary>
    /// Returns false when the file is missing or holds no root element; otherwise the root's tag
    /// fills this node through ReadXML. XmlResolver is null, so external entities and DTDs are not
    /// fetched.
    /// </summary>
    public bool LoadXML(string path, ReportData rep)
    {
        if (File.Exists(path))
        {
            string allText = File.ReadAllText(path);
            XmlTextReader xtr = new XmlTextReader(new StringReader(allText));
            xtr.XmlResolver = null;
            bool ret = false;
            // MoveToContent skips the declaration, comments and whitespace to reach the root
            // element.
            if (xtr.MoveToContent() == XmlNodeType.Element)
            {
                ret = ReadXML(xtr, rep);
            }
            xtr.Close();
            return ret;
        }
        return false;
    }
    /// <summary>
    /// Reads the element the reader sits on and, recursively, all its descendants, leaving the
    /// reader on this element's end tag. The inline style is applied first and each listed class
    /// after it in order, so class values override the style attribute. A style of "fontSize:8"
    /// with a class holding "fontSize:14" gives 14.
    /// </summary>
    public bool ReadXML(XmlTextReader r, ReportData rep)
    {
        name_ = r.Name;
        member_ = r.GetAttribute("member");
        className_ = r.GetAttribute("class");
        style_ = r.GetAttribute("style");
        ApplyStyle(style_);
        if (className_ != null)
        {
            string[] acls = className_.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string cls in acls)
            {
                ApplyStyle(rep.GetClass(cls));
            }
        }
        ReadCustomXML(r);
        // Empty elements have no children to read. The end-tag check covers a ReadCustomXML that
        // already read through to this element's end, as LineString's ReadString can.
        if (r.IsEmptyElement || (r.NodeType == XmlNodeType.EndElement && r.Name == name_))
        {
            return true;
        }
        while (r.Read())
        {
            if (r.NodeType == XmlNodeType.Element)
            {
                // The child's own ReadXML consumes everything up to its end tag, so the end tag
                // matched below is this element's.
                Element el = Create(this, r.Name);
                if (el != null && el.ReadXML(r, rep))
                {
                    Children.Add(el);
                }
            }
            else if (r.NodeType == XmlNodeType.EndElement && r.Name == name_)
            {
                return true;
            }
        }
        return true;
    }
    public virtual bool ReadCustomXML(XmlTextReader r)
    {
        return true;
    }
    /// <summary>
    /// The tag name, matched case-insensitively, picks the node type: text becomes LineString, and
    /// anything else a plain Element.
    /// </summary>
    public static Element Create(Element parent, string name)
    {
        Element el = null;
        switch (name.ToLower())
        {
            case "text":
                el = new LineString(parent);
                break;
            default:
                el = new Element(parent);
                break;
        }
        return el;
    }
    public List<Element> Children
    {
        get
        {
            return children_;
        }
    }
    public string getString(string name)
    {
        return (values_.ContainsKey(name)) ? values_[name] : null;
    }
    /// <summary>
    /// A missing or empty value returns def; others go through Global.ToSingle.
    /// </summary>
    public float getFloat(string name, float def)
    {
        string sz = (values_.ContainsKey(name)) ? values_[name] : "";
        if (sz.Length > 0)
        {
            return Global.ToSingle(sz);
        }
        return def;
    }
    public void setFloat(string name, float v)
    {
        values_[name] = v.ToString();
    }
    public float Width
    {
        get
        {
            return getFloat("width", 0);
        }
        set
        {
            setFloat("width", value);
        }
    }
    public float Height
    {
        get
        {
            return getFloat("height", 0);
        }
        set
        {
            setFloat("height", value);
        }
    }
    public float X
    {
        get
        {
            // The absolute position is the explicit x key if present, else the cursor, plus the
            // parent's absolute X, repeated up to the root. Under a root at 0, a parent at x 10
            // with a child at x 5 gives 15, and a child with no x and cursor 0 gives 10.
            float xx = 0;
            if (Has("x"))
            {
                xx = getFloat("x", 0);
            }
            else
            {
                xx = cursorX_;
            }
            if (parent_ != null)
            {
                xx += parent_.X;
            }
            return xx;
        }
    }
    public float Y
    {
        get
        {
            // Same rule as X, on the vertical axis.
            float yy = 0;
            if (Has("y"))
            {
                yy = getFloat("y", 0);
            }
            else
            {
                yy = cursorY_;
            }
            if (parent_ != null)
            {
                yy += parent_.Y;
            }
            return yy;
        }
    }
    public PointF Coord
    {
        get
        {
            return new PointF(X, Y);
        }
    }
    public bool Has(string name)
    {
        return values_.ContainsKey(name);
    }
    public Element Parent
    {
        get
        {
            return parent_;
        }
    }
    public float CursorX
    {
        get
        {
            return cursorX_;
        }
        set
        {
            cursorX_ = value;
        }
    }
    public float CursorY
    {
        get
        {
            return cursorY_;
        }
        set
        {
            cursorY_ = value;
        }
    }
    public Font Font
    {
        get
        {
            return new Font(FontFamilyName, FontSize, Style);
        }
    }
    public string FontFamilyName
    {
        get
        {
            string ff = "Tahoma";
            if (values_.ContainsKey("fontFamily"))
            {
                ff = values_["fontFamily"];
            }
            else if (parent_ != null)
            {
                ff = parent_.FontFamilyName;
            }
            return ff;
        }
    }
    public float FontSize
    {
        get
        {
            float sz = 10;
            if (values_.ContainsKey("fontSize"))
            {
                sz = Global.ToSingle(values_["fontSize"]);
            }
            else if (parent_ != null)
            {
                sz = parent_.FontSize;
            }
            return sz;
        }
    }
    public FontStyle Style
    {
        get
        {
            FontStyle fs = FontStyle.Regular;
            if (values_.ContainsKey("fontStyle"))
            {
                // Same rule as BaseElement.FontStyle: unrecognized values give Regular without
                // checking the parent.
                switch (values_["fontStyle"].ToLower())
                {
                    case "bold":
                        fs = FontStyle.Bold;
                        break;
                    case "italic":
                        fs = FontStyle.Italic;
                        break;
                }
            }
            else if (parent_ != null)
            {
                fs = parent_.Style;
            }
            return fs;
        }
    }
    public Brush DrawBrush
    {
        get
        {
            return System.Drawing.Brushes.Black;
        }
    }
}

/// <summary>
/// Element whose text comes from the tag's content when read from XML, or from the constructor.
/// </summary>
public class LineString : Element
{
    public string Text = "";
    /// <summary>
    /// Has no parent, so its font values come only from the given style or the defaults.
    /// </summary>
    public LineString(string text, string style)
        : base(style)
    {
        Text = text;
    }
    public LineString(Element parent)
        : base(parent)
    {
    }
    public override bool ReadCustomXML(XmlTextReader r)
    {
        // ReadString collects the element's text content, which can leave the reader on the end
        // tag that ReadXML then checks for.
        Text = r.ReadString();
        return true;
    }
}
