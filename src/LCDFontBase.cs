/// <summary>
/// A monospaced bitmap font for the LCD: one glyph per printable ASCII character. Each glyph
/// holds Height rows of (Width + 7) / 8 bytes, the leftmost pixel in the most significant bit.
/// </summary>
public class LCDFontBase
{
    private const char FirstChar = ' ';
    private const char LastChar = '~';

    private readonly byte[][] glyphs;

    public int Width { get; }
    public int Height { get; }
    public int LineHeight { get; }

    /// <param name="glyphs">The glyphs of ' ' to '~', in order.</param>
    public LCDFontBase(int width, int height, int lineHeight, byte[][] glyphs)
    {
        Width = width;
        Height = height;
        LineHeight = lineHeight;
        this.glyphs = glyphs;
    }

    public int GetAdvance(char c)
    {
        return Width;
    }

    /// <summary>
    /// Characters outside printable ASCII are drawn as '?'.
    /// </summary>
    public byte[] GetGlyph(char c)
    {
        if (c < FirstChar || c > LastChar) c = '?';
        return glyphs[c - FirstChar];
    }
}
