/*
 * Draws the tally text strip of a display object as up to three side-by-side sections. Every
 * setter that changes text, font, anchor, size or position calls UpdateDisplayRegion. That method
 * sizes and places _displayRect inside _location, then rebuilds one cached bitmap per section
 * through GenerateTextBitmap. GenerateTextBitmap parses each section's expression into ControlText
 * runs and draws consecutive runs as left, right, centre or full-justified groups, coloured from
 * the referenced device's colour table. Paint only lays out the section rectangles, blits the
 * cached bitmaps and frosts the selection, so a text change shows only after its setter has run.
 */
using System;
using System.Collections.Generic;
using TallyConsoleApplication;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using static TallyConsoleApplication.StatusDeviceTemplate;

namespace TallyConsoleApplication
{
    /// <summary>
    /// The On-screen overlay of a UMD text display
    /// </summary>
    public class UMDTextOverlay : ObjectOverlay
    {
        #region Private Variables
        /// <summary>
        /// Supplies TallyTextSize, Height, the section references, the referenced device and the
        /// selection state that drive sizing, colouring and highlighting.
        /// </summary>
        private DisplayObject _parentObject;
        private bool _resizeOnHeight;
        private Font _font;
        private string _section1Text;
        private string _section2Text;
        private string _section3Text;
        /// <summary>
        /// Screen rectangle of the text strip inside _location; its width and height also decide
        /// the size of the section bitmaps.
        /// </summary>
        private Rectangle _displayRect;
        /// <summary>
        /// Cached renderings, one per section, rebuilt on every UpdateDisplayRegion and only read
        /// by Paint; the constructor reaches UpdateDisplayRegion and GenerateTextBitmap always
        /// assigns its out bitmap, so none is null once construction finishes.
        /// </summary>
        private Bitmap _section1TextBitmap;
        private Bitmap _section2TextBitmap;
        private Bitmap _section3TextBitmap;
        /// <summary>
        /// Section rectangles recomputed on each Paint; rect2 is only reassigned when there is more
        /// than one section.
        /// </summary>
        private Rectangle rect1;
        private Rectangle rect2;
        private Rectangle rect3;
        /// <summary>
        /// Parse mode passed to ControlText.ParseControlText; being a field, it keeps the previous
        /// call's value when no device info is found.
        /// </summary>
        private ControlText.ACFunctionProcessingType ACProcessingType;
        #endregion
        /// <summary>
        /// Gap kept above the strip's bottom edge for the BOTTOM anchor; the text margins are taken
        /// off the strip width before it is split into sections and again inside each section.
        /// </summary>
        private const int DISPLAY_MARGIN = 5;
        private const int TEXT_AREA_LEFT_MARGIN = 2;
        private const int TEXT_AREA_RIGHT_MARGIN = 2;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentObject">The DisplayObject that the overlay is representing</param>
        public UMDTextOverlay(DisplayObject parentObject)
        {
            _parentObject = parentObject;
            _resizeOnHeight = false;
            _anchor = Anchor.BOTTOM;
            _displayRect = new Rectangle();

            // The config value is cast straight to the enum, so any value other than NORMAL,
            // LARGER or LARGEST takes the custom-size path; this call also produces the first set
            // of bitmaps.
            SetTallyTextSize((DisplayObject.TallySize)Config.DefaultTallyTextSize, Config.CustomTallyFontSize);
        }

        /// <summary>
        /// Property representing the position within the Layout Grid that the display should be anchored
        /// </summary>
        public override Anchor Anchor
        {
            get
            {
                return _anchor;
            }
            set
            {
                _anchor = value;
                // The strip's Y position depends on the anchor, so the layout is redone on every
                // change.
                UpdateDisplayRegion();
            }
        }

        /// <summary>
        /// Property representing whether the size of the text should be resized to fit entirely within the
        /// height of the display/section
        /// </summary>
        public bool ResizeOnHeight
        {
            get
            {
                return _resizeOnHeight;
            }
            set
            {
                _resizeOnHeight = value;
            }
        }

        /// <summary>
        /// Property representing the text to display in section 1
        /// </summary>
        public string Section1Text
        {
            get
            {
                return _section1Text;
            }
            set
            {
                _section1Text = value;
                // Each section setter rebuilds all three bitmaps, not only the one whose text
                // changed.
                UpdateDisplayRegion();
            }
        }

        /// <summary>
        /// Property representing the text to display in section 2
        /// </summary>
        public string Section2Text
        {
            get
            {
                return _section2Text;
            }
            set
            {
                _section2Text = value;
                UpdateDisplayRegion();
            }
        }

        /// <summary>
        /// Property representing the text to display in section 3
        /// </summary>
        public string Section3Text
        {
            get
            {
                return _section3Text;
            }
            set
            {
                _section3Text = value;
                UpdateDisplayRegion();
            }
        }

        /// <summary>
        /// Asks for the number of sections this display has
        /// </summary>
        public int SectionCount
        {
            get
            {
                // Returns the highest index that has a reference, so gaps below it still count.
                // For example, with MaxSections 3 and references [a, null, null] the result is 1,
                // [a, b, null] gives 2, and [null, null, c] gives 3.
                for (int i = _parentObject.MaxSections; i >= 1; i--)
                {
                    if (_parentObject.SectionReference[i - 1] != null)
                    {
                        return i;
                    }
                }
                // Falls back to 1 so GenerateTextBitmap and Paint, which both divide by
                // SectionCount, never divide by zero.
                return 1;
            }
        }

        /// <summary>
        /// Update the Font used for the overlay display
        /// </summary>
        /// <param name="textSize">The new size parameter as an enumerated constant</param>
        /// <param name="fontSize">The new size parameter as an integer, for showing sizes outside the enumeration</param>
        public void SetTallyTextSize(DisplayObject.TallySize textSize, int fontSize)
        {
            if (textSize == DisplayObject.TallySize.NORMAL)
            {
                _font = new Font("Arial", 8, FontStyle.Bold);
            }
            else if (textSize == DisplayObject.TallySize.LARGER)
            {
                _font = new Font("Arial", 12, FontStyle.Bold);
            }
            else if (textSize == DisplayObject.TallySize.LARGEST)
            {
                _font = new Font("Arial", 16, FontStyle.Bold);
            }
            else
            {
                // For a custom size, a non-positive fontSize falls back to the NORMAL 8-point
                // font.
                if (fontSize > 0)
                {
                    _font = new Font("Arial", fontSize, FontStyle.Bold);
                }
                else
                {
                    _font = new Font("Arial", 8, FontStyle.Bold);
                }
            }
            // The strip height is taken from _parentObject.TallyTextSize, not from the textSize
            // argument, so the two should agree.
            UpdateDisplayRegion();
        }

        /// <summary>
        /// Property representing the height of the display
        /// </summary>
        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                // Width, Left, Top and Boundary follow the same pattern: set the base value, then
                // redo the strip layout and bitmaps.
                base.Height = value;
                UpdateDisplayRegion();
            }
        }

        /// <summary>
        /// Property representing the width of the display
        /// </summary>
        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
                UpdateDisplayRegion();
            }
        }

        /// <summary>
        /// Property representing the left-most position of the display
        /// </summary>
        public override int Left
        {
            get
            {
                return base.Left;
            }
            set
            {
                base.Left = value;
                UpdateDisplayRegion();
            }
        }

        /// <summary>
        /// Property representing the top-most position of the display
        /// </summary>
        public override int Top
        {
            get
            {
                return base.Top;
            }
            set
            {
                base.Top = value;
                UpdateDisplayRegion();
            }
        }

        /// <summary>
        /// Property representing the boundary of the display
        /// </summary>
        public override Rectangle Boundary
        {
            get
            {
                return base.Boundary;
            }
            set
            {
                base.Boundary = value;
                UpdateDisplayRegion();
            }
        }

        /// <summary>
        /// Update the internal variables representing the exact dimensions of the Tally Text that will be
        /// displayed in the hardware display, given that its Font, position, and boundaries have changed
        /// </summary>
        private void UpdateDisplayRegion()
        {
            // The tally text display is always the same width as the display object
            _displayRect.Width = _location.Width;
            

            // Set the height according to what TallyTextSize is set to
            if (_parentObject.TallyTextSize == DisplayObject.TallySize.NORMAL)
            {
                // The size of the standard font is 8x16
                _displayRect.Height = 15;
            }
            else if (_parentObject.TallyTextSize == DisplayObject.TallySize.LARGER || _parentObject.TallyTextSize == DisplayObject.TallySize.LARGEST)
            {
                // The size of the larger and largest fonts is 13x28
                _displayRect.Height = 30;
            }
            else
            {
                // A custom text size has no fixed height, so the strip takes the display object's
                // full height.
                _displayRect.Height = _parentObject.Height;
            }


            // Set the y-coordinate of the display based on the Anchor specified
            _displayRect.X = _location.Left;
            // MIDDLE centres the strip vertically: with a Top of 100, a Height of 60 and a strip
            // height of 15, Y is 100 + 45 / 2 = 122.
            if (_anchor == Anchor.MIDDLE)
            {
                _displayRect.Y = _location.Top + (_location.Height - _displayRect.Height) / 2;
            }
            else if (_anchor == Anchor.BOTTOM)
            {
                // BOTTOM leaves DISPLAY_MARGIN below the strip: Top 100, Height 60, strip 15 gives
                // Y 140; with Height 30 and strip 30 it would be 95, so it is clamped to 100.
                _displayRect.Y = _location.Top + _location.Height - _displayRect.Height - DISPLAY_MARGIN;

                // If the tally text display goes off the top end of the display, move the tally text display down
                if (_displayRect.Y < _location.Top)
                {
                    _displayRect.Y = _location.Top;
                }
            }
            else
            {
                _displayRect.Y = _location.Top + DISPLAY_MARGIN;

                // If the tally text display goes off the bottom end of the display, move the tally text display up
                if (_displayRect.Y > _location.Top)
                {
                    _displayRect.Y = _location.Top;
                }
            }



            // This must follow the sizing above, because each bitmap's size and text area come
            // from _displayRect.
            GenerateTextBitmap(out _section1TextBitmap, _section1Text);
            GenerateTextBitmap(out _section2TextBitmap, _section2Text);
            GenerateTextBitmap(out _section3TextBitmap, _section3Text);
        }

        /// <summary>
        /// A class respresenting a pair of Colors
        /// </summary>
        public class ColourPair
        {
            /// <summary>
            /// The parameterless constructor leaves both colours at Color.Empty, which is what an
            /// empty colour lookup returns.
            /// </summary>
            public Color foregroundColour;
            public Color backgroundColour;

            public ColourPair() { }
        }

        /// <summary>
        /// A class respresenting a pair of <c>int</c> and <see cref="UMDTextOverlay.ColourPair"/>
        /// </summary>
        public class ColourOrder
        {
            /// <summary>
            /// Index, within the concatenated full-justify string, of the last character of a run.
            /// </summary>
            public int characterIndex;
            public UMDTextOverlay.ColourPair colour;

            public ColourOrder(int i, UMDTextOverlay.ColourPair c)
            {
                characterIndex = i;
                colour = c;
            }
        }

        /// <summary>
        /// Returns the fore and background colours to a given colour style
        /// </summary>
        /// <param name="colourStyle">The colour style</param>
        /// <returns>The pair of colours to use</returns>
        private ColourPair GetTextColour(ControlText.ColourStyle colourStyle)
        {
            // A style with the CLR_TALLY_BLOCK bit gets transparent colours. Otherwise the colour
            // comes from the device's tally colour table, with Lime as the fallback. INVERTED then
            // decides whether that colour is the text or the fill.
            ColourPair pair = new ColourPair();

            Color tableColor = Color.Lime;
            if ((colourStyle & ControlText.ColourStyle.CLR_TALLY_BLOCK) == ControlText.ColourStyle.CLR_TALLY_BLOCK)
            {
                tableColor = Color.Transparent;
            }
            else
            {
                // Only the bits the style shares with NEXT_TO_AIR are kept and used as the table
                // key.
                ControlText.ColourStyle tabletStyle = colourStyle & ControlText.ColourStyle.NEXT_TO_AIR;

                // Each link (parent, referenced UMDDevice, port, status info, table entry) must
                // exist; if any is missing the colour stays Lime.
                if (_parentObject != null && _parentObject.ReferencedObject != null && _parentObject.ReferencedObject is UMDDevice
                    && ((UMDDevice)_parentObject.ReferencedObject).Port != null
                    && ((UMDDevice)_parentObject.ReferencedObject).Port.GetStatusDeviceInfo() is StatusDeviceInfo info
                    && info.TallyColourTable.ContainsKey((int)tabletStyle))
                {
                    tableColor = (Color)info.TallyColourTable[(int)tabletStyle];
                }
            }

            // When inverted, the text is transparent over a filled background; otherwise coloured
            // text sits on a transparent background.
            if ((colourStyle & ControlText.ColourStyle.INVERTED) == ControlText.ColourStyle.INVERTED)
            {
                pair.foregroundColour = Color.Transparent;
                pair.backgroundColour = tableColor;
            }
            else
            {
                pair.foregroundColour = tableColor;
                pair.backgroundColour = Color.Transparent;
            }

            return pair;
        }
        /// <summary>
        /// Walks the entries in insertion order and returns the first whose characterIndex is at or
        /// after i, so each character takes the colour of the run that contains it. For example,
        /// runs "abc" and "de" give the entries (0, normal), (2, abc), (4, de): i = 1 gives abc's
        /// colour and i = 3 gives de's colour.
        /// </summary>
        private ColourPair GetColourAtFullJustifyPos(List<ColourOrder> colourTable, int i)
        {
            // Check for empty list
            if (colourTable is null || colourTable.Count == 0)
            {
                return new ColourPair();
            }

            // Used when i lies past every recorded index, so the last run's colour carries on to
            // the end.
            ColourPair last = colourTable[0].colour;
            foreach(ColourOrder order in colourTable)
            {
                if (order.characterIndex >= i)
                {
                    return order.colour;
                }
                last = order.colour;
            }

            return last;
        }

        /// <summary>
        /// Update the referenced textBitmap according to the current <see cref="UMDTextOverlay._font"/>,
        /// boundaries, position, etc. in the <see cref="UMDTextOverlay._displayRect"/>
        /// </summary>
        /// <param name="textBitmap">The framebuffer to modify</param>
        /// <param name="expression">The text to write</param>
        private void GenerateTextBitmap(out Bitmap textBitmap, String expression)
        {
            SizeF size;
            // The integer division happens before the conversion to float. A strip 200 wide with 2
            // sections gives a 98-pixel bitmap, so horizontalSpace is 98 - 4 = 94.
            float horizontalSpace = (_displayRect.Width - TEXT_AREA_LEFT_MARGIN - TEXT_AREA_RIGHT_MARGIN) / SectionCount - TEXT_AREA_LEFT_MARGIN - TEXT_AREA_RIGHT_MARGIN;
            // The unchanged width is kept because right-justified groups anchor their right edge
            // to it after horizontalSpace has been used up.
            float horizontalSpaceBackup = horizontalSpace;

            // Coordinates are local to the section bitmap, starting after the left margin.
            RectangleF textRect = new RectangleF(TEXT_AREA_LEFT_MARGIN, 0, horizontalSpace, _displayRect.Height);
            Point doesntMatter = new Point(0, 0);

            ColourPair colours;

            // These two values track the free span left of any right-justified text and to the
            // right of any left-justified text; centre and full groups draw inside that span.
            float leftMostArea = TEXT_AREA_LEFT_MARGIN;
            float horizSpaceForJustify = horizontalSpace;

            // Typographic formatting without wrapping, centred vertically. Trailing spaces are
            // measured, so spaces inside runs move the following runs.
            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.LineAlignment = StringAlignment.Center;
            format.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;


            // A bitmap of zero or negative size is rejected by the Bitmap constructor, so a
            // too-small strip gets a 1x1 placeholder instead.
            if ((_displayRect.Width - TEXT_AREA_LEFT_MARGIN - TEXT_AREA_RIGHT_MARGIN) / SectionCount > 0 && _displayRect.Height > 0)
            {

                textBitmap = new Bitmap((_displayRect.Width - TEXT_AREA_LEFT_MARGIN - TEXT_AREA_RIGHT_MARGIN) / SectionCount, _displayRect.Height);
                Graphics tmpGraphics = Graphics.FromImage(textBitmap);

                tmpGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                tmpGraphics.SmoothingMode = SmoothingMode.AntiAlias;



                if (_parentObject != null && _parentObject.ReferencedObject != null && _parentObject.ReferencedObject is UMDDevice)
                {
                    UMDDevice device = (UMDDevice)_parentObject.ReferencedObject;

                    if(device.Port != null)
                    {
                        StatusDeviceInfo info = device.Port.GetStatusDeviceInfo();

                        if (info != null)
                        {
                            // Grouped AC codes on the device switch parsing to process only the
                            // first code of a group.
                            ACProcessingType = info.UseGroupedACCodes ? ControlText.ACFunctionProcessingType.PROCESS_FIRST_AC : ControlText.ACFunctionProcessingType.PROCESS_EACH_AC;
                        }
                    }
                }

                List<ControlText> texts = ControlText.ParseControlText(expression, ACProcessingType);



                // Each branch consumes the consecutive runs that share its justification or are
                // marked NO_CHANGE, then sets i to the last one consumed, so the outer i++ moves
                // to the next group. A NO_CHANGE run with no justified run before it matches no
                // branch and is not drawn.
                for (int i = 0; i < texts.Count; i++)
                {
                    ControlText text = texts[i];

                    if (text.justification == ControlText.JustificationStyle.LEFT_JUSTIFY)
                    {
                        for (int j = i; j < texts.Count; j++)
                        {
                            // A run with a different justification ends the group and is left for
                            // the outer loop.
                            if (texts[j].justification != ControlText.JustificationStyle.LEFT_JUSTIFY && texts[j].justification != ControlText.JustificationStyle.NO_CHANGE)
                            {
                                break;
                            }

                            colours = GetTextColour(texts[j].colour);

                            size = tmpGraphics.MeasureString(texts[j].text, _font, doesntMatter, format);

                            // The background fill covers only the measured width of the run, not
                            // the whole remaining area.
                            tmpGraphics.FillRectangle(new SolidBrush(colours.backgroundColour), textRect.X, textRect.Y, size.Width, textRect.Height);
                            tmpGraphics.DrawString(texts[j].text, _font, new SolidBrush(colours.foregroundColour), textRect, format);

                            horizontalSpace -= size.Width;

                            if (horizontalSpace < 0)
                            {
                                horizontalSpace = 0;
                            }

                            textRect.X += size.Width;
                            textRect.Width -= size.Width;

                            // Later centre and full groups begin right after the left-justified
                            // text.
                            leftMostArea = textRect.X;
                            horizSpaceForJustify = horizontalSpace;

                            // Because i follows j, the outer loop resumes after this group.
                            i = j;
                        }


                    }
                    else if (text.justification == ControlText.JustificationStyle.RIGHT_JUSTIFY)
                    {
                        float totalSize = 0;

                        for (int j = i; j < texts.Count; j++)
                        {
                            if (texts[j].justification != ControlText.JustificationStyle.RIGHT_JUSTIFY && texts[j].justification != ControlText.JustificationStyle.NO_CHANGE)
                            {
                                break;
                            }

                            size = tmpGraphics.MeasureString(texts[j].text, _font, doesntMatter, format);
                            totalSize += size.Width;
                        }

                        // The group ends at horizontalSpaceBackup: with 94 available and runs
                        // totalling 30, drawing starts at X = 64.
                        textRect.X = horizontalSpaceBackup - totalSize;
                        textRect.Width = totalSize;
                        horizontalSpace = totalSize;

                        // The gap between left and right text becomes the span for any later
                        // centre or full group. With left text ending at 22 and right text
                        // starting at 64, the span is 42. A group that comes before the right
                        // group in the expression still uses the full width.
                        horizSpaceForJustify = textRect.X - leftMostArea;


                        for (int j = i; j < texts.Count; j++)
                        {
                            if (texts[j].justification != ControlText.JustificationStyle.RIGHT_JUSTIFY && texts[j].justification != ControlText.JustificationStyle.NO_CHANGE)
                            {
                                break;
                            }

                            colours = GetTextColour(texts[j].colour);

                            size = tmpGraphics.MeasureString(texts[j].text, _font, doesntMatter, format);

                            tmpGraphics.FillRectangle(new SolidBrush(colours.backgroundColour), textRect.X, textRect.Y, size.Width, textRect.Height);
                            tmpGraphics.DrawString(texts[j].text, _font, new SolidBrush(colours.foregroundColour), textRect, format);

                            horizontalSpace -= size.Width;

                            if (horizontalSpace < 0)
                            {
                                horizontalSpace = 0;
                            }

                            textRect.X += size.Width;
                            textRect.Width -= size.Width;

                            i = j;
                        }


                    }
                    else if (text.justification == ControlText.JustificationStyle.CENTER_JUSTIFY)
                    {
                        float totalSize = 0;

                        for (int j = i; j < texts.Count; j++)
                        {
                            if (texts[j].justification != ControlText.JustificationStyle.CENTER_JUSTIFY && texts[j].justification != ControlText.JustificationStyle.NO_CHANGE)
                            {
                                break;
                            }

                            size = tmpGraphics.MeasureString(texts[j].text, _font, doesntMatter, format);
                            totalSize += size.Width;
                        }

                        textRect.X = leftMostArea;
                        textRect.Width = horizSpaceForJustify;

                        // Centred within the free span: leftMostArea 22, span 42 and text 20 wide
                        // give an offset of 11, so X is 33. Text wider than the span gives a
                        // negative offset and starts left of leftMostArea.
                        float offset = (horizSpaceForJustify - totalSize) / 2;

                        textRect.X += offset;
                        textRect.Width -= offset;


                        for (int j = i; j < texts.Count; j++)
                        {
                            if (texts[j].justification != ControlText.JustificationStyle.CENTER_JUSTIFY && texts[j].justification != ControlText.JustificationStyle.NO_CHANGE)
                            {
                                break;
                            }

                            colours = GetTextColour(texts[j].colour);

                            size = tmpGraphics.MeasureString(texts[j].text, _font, doesntMatter, format);

                            tmpGraphics.FillRectangle(new SolidBrush(colours.backgroundColour), textRect.X, textRect.Y, size.Width, textRect.Height);
                            tmpGraphics.DrawString(texts[j].text, _font, new SolidBrush(colours.foregroundColour), textRect, format);

                            textRect.X += size.Width;

                            i = j;
                        }
                    }
                    else if (text.justification == ControlText.JustificationStyle.FULL_JUSTIFY)
                    {
                        float totalSize = 0;
                        float spaceBetween = 0;
                        float firstCharSize = 0;
                        float lastCharSize = 0;

                        ColourPair firstCharColour = GetTextColour(ControlText.ColourStyle.NORMAL);
                        ColourPair lastCharColour = GetTextColour(ControlText.ColourStyle.NORMAL);

                        ColourPair middleCharColour;

                        // The entry at index 0 only answers a lookup for position 0; the middle
                        // characters are looked up from position 1.
                        List<ColourOrder> colourTable = new List<ColourOrder>();
                        colourTable.Add(new ColourOrder(0, GetTextColour(ControlText.ColourStyle.NORMAL)));

                        float currentSize = 0;
                        string fullTotal = "";

                        for (int j = i; j < texts.Count; j++)
                        {
                            if (texts[j].justification != ControlText.JustificationStyle.FULL_JUSTIFY && texts[j].justification != ControlText.JustificationStyle.NO_CHANGE)
                            {
                                break;
                            }

                            ControlText textj = texts[j];

                            size = tmpGraphics.MeasureString(textj.text, _font, doesntMatter, format);
                            totalSize += size.Width;
                            fullTotal += textj.text;

                            if (textj.justification == ControlText.JustificationStyle.FULL_JUSTIFY)
                            {
                                // A FULL_JUSTIFY run sets the first-character colour, and the last
                                // run in the group sets the last-character colour.
                                firstCharColour = lastCharColour = GetTextColour(textj.colour);
                            }
                            else
                            {
                                lastCharColour = GetTextColour(textj.colour);
                            }

                            // Records where this run's last character falls in fullTotal, for
                            // GetColourAtFullJustifyPos.
                            colourTable.Add(new ColourOrder(fullTotal.Length - 1, GetTextColour(textj.colour)));

                            i = j;
                        }

                        // A group whose runs are all empty draws nothing; i has already moved past
                        // it.
                        if(fullTotal.Length <= 0)
                        {
                            continue;
                        }

                        // The first character is pinned to leftMostArea and the last to the right
                        // end of the span, and the characters between them are spread out evenly.
                        firstCharSize = tmpGraphics.MeasureString(fullTotal[0].ToString(), _font, doesntMatter, format).Width;

                        textRect.X = leftMostArea;
                        textRect.Width = horizSpaceForJustify;

                        tmpGraphics.FillRectangle(new SolidBrush(firstCharColour.backgroundColour), textRect.X, textRect.Y, firstCharSize, textRect.Height);
                        tmpGraphics.DrawString(fullTotal[0].ToString(), _font, new SolidBrush(firstCharColour.foregroundColour), textRect, format);


                        if (fullTotal.Length > 1)
                        {
                            lastCharSize = tmpGraphics.MeasureString(fullTotal[fullTotal.Length - 1].ToString(), _font, doesntMatter, format).Width;
                            // Right-aligned so its right edge meets leftMostArea +
                            // horizSpaceForJustify.
                            textRect.X = leftMostArea + horizSpaceForJustify - lastCharSize;
                            textRect.Width = lastCharSize;

                            tmpGraphics.FillRectangle(new SolidBrush(lastCharColour.backgroundColour), textRect.X, textRect.Y, lastCharSize, textRect.Height);
                            tmpGraphics.DrawString(fullTotal[fullTotal.Length - 1].ToString(), _font, new SolidBrush(lastCharColour.foregroundColour), textRect, format);
                        }

                        if (fullTotal.Length > 2)
                        {
                            string inBetweenString = fullTotal.Substring(1, fullTotal.Length - 2);
                            float includingSpacingIBT = tmpGraphics.MeasureString(inBetweenString, _font, doesntMatter, format).Width;
                            // The leftover width is shared among the gaps, one more than there are
                            // middle characters. For example, a span of 100, "ABCD", first and
                            // last 10 each and "BC" measuring 20 gives (100 - 40) / 3 = 20 per
                            // gap.
                            spaceBetween = (horizSpaceForJustify - lastCharSize - firstCharSize - includingSpacingIBT) / (inBetweenString.Length + 1);


                            // The middle characters use their own index; i was already advanced to
                            // the last run of this group above.
                            for (int j = 1; j < fullTotal.Length - 1; j++)
                            {
                                currentSize += spaceBetween;
                                float textAtJSize = tmpGraphics.MeasureString(fullTotal[j].ToString(), _font, doesntMatter, format).Width;

                                // currentSize holds the gaps and characters placed so far,
                                // measured from the first character's right edge: with 20-pixel
                                // gaps and a 10-pixel B, B starts 30 and C starts 60 from
                                // leftMostArea.
                                textRect.X = leftMostArea + firstCharSize + currentSize;
                                textRect.Width = horizSpaceForJustify - lastCharSize - firstCharSize - currentSize;
                                middleCharColour = GetColourAtFullJustifyPos(colourTable, j);

                                tmpGraphics.FillRectangle(new SolidBrush(middleCharColour.backgroundColour), textRect.X, textRect.Y, textAtJSize, textRect.Height);
                                tmpGraphics.DrawString(fullTotal[j].ToString(), _font, new SolidBrush(middleCharColour.foregroundColour), textRect, format);

                                currentSize += textAtJSize;
                            }

                        }
                    }
                }

                // The bitmap itself is kept in the out parameter for Paint.
                tmpGraphics.Dispose();
            }
            else
            {
                textBitmap = new Bitmap(1, 1);
            }
        }

        public override void Paint(Graphics g)
        {
            SolidBrush frostBrush = new SolidBrush(Color.FromArgb(120, Color.LightSlateGray));
            Rectangle highlightedarea = new Rectangle(_displayRect.X + 1, _displayRect.Y, _displayRect.Width - 2, _displayRect.Height);
            // One pixel is allowed between sections. Width 200 with 2 sections gives (196 - 1) / 2
            // = 97; with 3 sections it gives (196 - 2) / 3 = 64.
            int sectionWidth = (_displayRect.Width - TEXT_AREA_LEFT_MARGIN - TEXT_AREA_RIGHT_MARGIN - (SectionCount - 1)) / SectionCount;

            this.rect1 = new Rectangle(_displayRect.Left + TEXT_AREA_LEFT_MARGIN, _displayRect.Top, sectionWidth, _displayRect.Height);
            
            if (SectionCount == 2)
            {
                // The last section takes whatever width is left up to the right margin: for width
                // 200 with a sectionWidth of 97, rect2 starts at Left + 99 and is 99 wide.
                this.rect2 = new Rectangle(_displayRect.Left + TEXT_AREA_LEFT_MARGIN + sectionWidth, _displayRect.Top, _displayRect.Width - TEXT_AREA_LEFT_MARGIN - sectionWidth - TEXT_AREA_RIGHT_MARGIN, _displayRect.Height);
            }
            else if (SectionCount > 2)
            {
                this.rect2 = new Rectangle(_displayRect.Left + TEXT_AREA_LEFT_MARGIN + sectionWidth, _displayRect.Top, sectionWidth, _displayRect.Height);
            }
            // rect3 likewise runs to the right margin: for width 200 with a sectionWidth of 64, it
            // starts at Left + 130 and is 68 wide.
            this.rect3 = new Rectangle(_displayRect.Left + TEXT_AREA_LEFT_MARGIN + 2 * sectionWidth, _displayRect.Top, _displayRect.Width - TEXT_AREA_LEFT_MARGIN - 2 * sectionWidth - TEXT_AREA_RIGHT_MARGIN, _displayRect.Height);
            g.FillRectangle(new SolidBrush(Color.Black), _displayRect);

            Rectangle[] rects = new Rectangle[] { rect1, rect2, rect3 };

            // Borders are drawn only for sections that exist according to SectionCount.
            for (int j = 0; j < SectionCount; j++)
            {
                g.DrawRectangle(new Pen(Color.FromArgb(60, 60, 60)), rects[j]);
            }
            g.DrawRectangle(new Pen(Color.Gray), highlightedarea);

            // DrawImageUnscaled uses only each rectangle's location, so each bitmap keeps its own
            // pixel size.
            g.DrawImageUnscaled(_section1TextBitmap, rect1);
            g.DrawImageUnscaled(_section2TextBitmap, rect2);
            g.DrawImageUnscaled(_section3TextBitmap, rect3);

            
            if (_parentObject != null)
            {
                // A selected object frosts the whole inset strip; otherwise the selected section
                // is frosted, with values above SectionCount clamped to the last section and zero
                // or less drawing nothing.
                if (_parentObject.Selected)
                {
                    g.FillRectangle(frostBrush, highlightedarea.X + 1, highlightedarea.Y + 1, highlightedarea.Width - 1, highlightedarea.Height - 1);
                }
                else
                {
                    if (_parentObject.SelectedSection > 0)
                    {
                        if (_parentObject.SelectedSection <= SectionCount)
                        {
                            g.FillRectangle(frostBrush, rects[_parentObject.SelectedSection - 1]);
                        }
                        else
                        {
                            g.FillRectangle(frostBrush, rects[SectionCount - 1]);
                        }
                    }
                }
            }

            frostBrush.Dispose();
        }
    }
}
