/*
 * Turns a TrainingPdfData into a WPF FlowDocument and sends it to the system print dialog as A4
 * portrait. ExportToFile calls BuildDocument, which lays out the header, the player groups and the
 * four phases in order. Each phase's exercises become two-column card tables. A card can carry a
 * decoded base64 picture and a pitch diagram, which RenderBoardToBitmap draws from the exercise's
 * DrillBoard JSON onto an off-screen Canvas and captures as a bitmap. Nothing is kept between
 * calls, and all elements are WPF objects, so the export must run on an STA thread.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Shapes = System.Windows.Shapes;

namespace FootballBoardV1
{
    /// <summary>
    /// Stateless: every call builds its own document, brushes and bitmaps, so exports share
    /// nothing.
    /// </summary>
    public static class TrainingPdfExporter
    {
        // ── Public API ────────────────────────────────────────────────────────

        public static void ExportToFile(TrainingPdfData data)
        {
            // The whole document, including decoded pictures and rendered pitches, is built before
            // the dialog opens, so a cancelled dialog still pays that cost.
            var doc = BuildDocument(data);

            // FlowDocument implements IDocumentPaginatorSource, and its paginator is what splits
            // the flowing content into fixed pages for printing.
            IDocumentPaginatorSource source = doc;
            DocumentPaginator paginator = source.DocumentPaginator;

            // A4: 210 × 297 mm @ 96 dpi ≈ 793 × 1122 px
            paginator.PageSize = new Size(793, 1122);

            // A4 portrait is preset on the ticket before the dialog shows, so it is the
            // preselected choice; the paginator keeps laying out at the A4 size set above.
            var dlg = new System.Windows.Controls.PrintDialog();
            dlg.PrintTicket.PageMediaSize = new System.Printing.PageMediaSize(
                System.Printing.PageMediaSizeName.ISOA4);
            dlg.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;

            // ShowDialog returns a nullable bool, and only true (the user confirming) prints; a
            // cancel sends nothing.
            if (dlg.ShowDialog() == true)
                dlg.PrintDocument(paginator, $"Training Plan – {data.Date}");
        }

        // ── Document construction ─────────────────────────────────────────────

        private static FlowDocument BuildDocument(TrainingPdfData data)
        {
            // PagePadding leaves 46 px at each side and 28 px at top and bottom inside the 793 ×
            // 1122 page, so content is 701 px wide. A ColumnWidth of double.MaxValue stops
            // FlowDocument from splitting the page into several text columns.
            var doc = new FlowDocument
            {
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = 10,
                PagePadding = new Thickness(46, 28, 46, 28),
                ColumnWidth = double.MaxValue,
                Background = Brushes.White,
            };

            // ── Header ───────────────────────────────────────────────────────

            // Dark navy banner
            var headerBanner = new Paragraph
            {
                Background = new SolidColorBrush(Color.FromRgb(26, 37, 47)),
                Padding = new Thickness(12, 6, 12, 6),
                Margin = new Thickness(0, 0, 0, 4),
                TextAlignment = TextAlignment.Left,
            };
            headerBanner.Inlines.Add(new Run("TRAINING PLAN")
            {
                FontSize = 17,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White,
            });
            doc.Blocks.Add(headerBanner);

            // Date, type and duration always print, even when empty.
            var meta = new Paragraph { Margin = new Thickness(0, 0, 0, 5) };
            string metaText = $"Date: {data.Date}  |  Type: {data.SessionType}  |  Duration: {data.Duration} min";
            // Location is added only when present, so a missing location leaves no trailing
            // separator.
            if (!string.IsNullOrEmpty(data.Location)) metaText += $"  |  {data.Location}";
            meta.Inlines.Add(new Run(metaText) { FontSize = 9, Foreground = new SolidColorBrush(Color.FromRgb(80, 80, 80)) });
            doc.Blocks.Add(meta);

        // Accent divider
        doc.Blocks.Add(new Paragraph
        {
            BorderBrush = new SolidColorBrush(Color.FromRgb(0x1E, 0x50, 0xA0)),
            BorderThickness = new Thickness(0, 0, 0, 2),
            Margin = new Thickness(0, 0, 0, 5),
        });

            // ── Players summary ───────────────────────────────────────────────
            if (data.PlayersByRole.Count > 0)
            {
                // The whole players block, including its closing rule, is skipped when the
                // dictionary has no entries.
                doc.Blocks.Add(MakePara("PLAYERS", 10, FontWeights.Bold, Color.FromRgb(0x1E, 0x50, 0xA0)));
                // Roles are placed in this fixed order only when a key matches one of these
                // strings exactly.
                var roleOrder = new[]
                {
                    "Goalkeeper", "CB", "FB", "Midfielder",
                    "Winger", "Forward",
                    "Attacking Midfielder", "Defensive Midfielder",
                    "Back", "Winger (Right)", "Winger (Left)"
                };
                // Known roles present in the data come first, in roleOrder order, then any other
                // roles in the dictionary's own enumeration order. For example, keys {Forward,
                // Striker, Goalkeeper} print as Goalkeeper, Forward, Striker.
                var ordered = roleOrder
                    .Where(r => data.PlayersByRole.ContainsKey(r))
                    .Select(r => new KeyValuePair<string, List<string>>(r, data.PlayersByRole[r]))
                    .Concat(data.PlayersByRole.Where(kv => !roleOrder.Contains(kv.Key)))
                    .ToList();

                // All groups share one paragraph, so they wrap as running text instead of taking
                // one line each.
                var table = new Paragraph { Margin = new Thickness(0, 2, 0, 6) };
                bool first = true;
                foreach (var kv in ordered)
                {
                    // The separator goes between groups only, never before the first.
                    if (!first) table.Inlines.Add(new Run("   |   ") { Foreground = new SolidColorBrush(Color.FromRgb(180, 180, 180)) });
                    table.Inlines.Add(new Run(kv.Key.ToUpper() + ": ") { FontSize = 8, FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush(Color.FromRgb(0x1E, 0x50, 0xA0)) });
                    // Names are comma-joined; an empty list prints just the role label.
                    table.Inlines.Add(new Run(string.Join(", ", kv.Value)) { FontSize = 8.5, Foreground = new SolidColorBrush(Color.FromRgb(40, 40, 40)) });
                    first = false;
                }
                doc.Blocks.Add(table);
                doc.Blocks.Add(MakeHRule(Color.FromRgb(204, 204, 204)));
            }

            // ── Phases ────────────────────────────────────────────────────────
            var phases = new[]
            {
                ("WARM UP",         data.WarmUpMin,   Color.FromRgb(0xE6, 0x7E, 0x22), data.WarmUpDesc,   data.WarmUpExercises),
                ("PREPARATORY",     data.PrepMin,     Color.FromRgb(0x29, 0x80, 0xB9), data.PrepDesc,     data.PrepExercises),
                ("MAIN",            data.MainMin,     Color.FromRgb(0x27, 0xAE, 0x60), data.MainDesc,     data.MainExercises),
                ("COOL DOWN",       data.CoolMin,     Color.FromRgb(0x8E, 0x44, 0xAD), data.CoolDesc,     data.CoolExercises),
            };

            int phaseIdx = 0;
            // Tuples deconstruct in array order, so the phases always print warm-up, preparatory,
            // main, cool down. Each phase's colour is reused for its heading and its closing rule.
            foreach (var (name, min, col, desc, exercises) in phases)
            {
                // Page break before Main Phase (index 2)
                if (phaseIdx == 2)
                    doc.Blocks.Add(new Paragraph { BreakPageBefore = true });
                // phaseIdx is tested before this increment, so the check for 2 fires on the third
                // phase, MAIN. The empty paragraph carrying BreakPageBefore starts MAIN and COOL
                // DOWN on a fresh page.
                phaseIdx++;

                // Phase heading
                doc.Blocks.Add(MakePara($"{name}  ({min} min)", 13, FontWeights.Bold, col));

                // A phase description is optional; its heading with minutes always prints.
                if (!string.IsNullOrEmpty(desc))
                    doc.Blocks.Add(MakePara(desc, 9, FontWeights.Normal, Color.FromRgb(80, 80, 80)));

                // Exercise cards — 2 per row
                if (exercises != null && exercises.Any())
                {
                    // Rows advance two exercises at a time: with 5 exercises, row takes 0, 2 and
                    // 4, and the last pair holds one card.
                    for (int row = 0; row < exercises.Count; row += 2)
                    {
                        var pair = exercises.Skip(row).Take(2).ToList();

                        // Each pair gets its own one-row Table with two equal star columns, so
                        // every card is half the content width whatever it contains.
                        var table = new Table
                        {
                            Margin = new Thickness(0, 2, 0, 6),
                            CellSpacing = 3,
                        };
                        for (int c = 0; c < 2; c++)
                            table.Columns.Add(new TableColumn { Width = new GridLength(1, GridUnitType.Star) });

                        var rg = new TableRowGroup();
                        var tr = new TableRow();

                        // Two cells are always made. When the pair has a single card, the second
                        // cell stays empty but keeps its border, so the lone card does not stretch
                        // to full width.
                        for (int c = 0; c < 2; c++)
                        {
                            var cell = new TableCell
                            {
                                BorderBrush = new SolidColorBrush(Color.FromRgb(220, 220, 220)),
                                BorderThickness = new Thickness(1),
                                Padding = new Thickness(7, 5, 7, 6),
                            };

                            if (c < pair.Count)
                            {
                                var ex = pair[c];
                                // Title line
                                var titlePara = new Paragraph { Margin = new Thickness(0, 0, 0, 2) };
                                // Title and minutes always print; Category adds a grey italic tag
                                // only when present.
                                titlePara.Inlines.Add(new Run($"{ex.Title}  •  {ex.DurationMinutes} min")
                                {
                                    FontSize = 11,
                                    FontWeight = FontWeights.Bold,
                                });
                                if (!string.IsNullOrEmpty(ex.Category))
                                    titlePara.Inlines.Add(new Run($"  [{ex.Category}]")
                                    {
                                        FontSize = 9,
                                        Foreground = Brushes.Gray,
                                        FontStyle = FontStyles.Italic
                                    });
                                cell.Blocks.Add(titlePara);

                                if (!string.IsNullOrEmpty(ex.Description))
                                    cell.Blocks.Add(new Paragraph(new Run(ex.Description)
                                    {
                                        FontSize = 10,
                                        Foreground = new SolidColorBrush(Color.FromRgb(40, 40, 40)),
                                    })
                                    { Margin = new Thickness(0, 2, 0, 4) });

                                // Uploaded image
                                if (!string.IsNullOrEmpty(ex.ImageBase64))
                                {
                                    // Invalid base64, or bytes that are not a decodable image,
                                    // throw inside this block. The empty catch then drops only the
                                    // picture, and the rest of the card still prints.
                                    try
                                    {
                                        var bytes = System.Convert.FromBase64String(ex.ImageBase64);
                                        var bmp   = new BitmapImage();
                                        bmp.BeginInit();
                                        bmp.StreamSource = new MemoryStream(bytes);
                                        bmp.EndInit();
                                        // With Image's default Uniform stretch, MaxWidth and
                                        // MaxHeight cap the picture at 260 × 180 while keeping its
                                        // aspect ratio.
                                        var img = new Image { Source = bmp, MaxWidth = 260, MaxHeight = 180 };
                                        cell.Blocks.Add(new BlockUIContainer(img));
                                    }
                                    catch { }
                                }
                                // Pitch image from saved ExerciseBoardJson
                                {
                                    // The diagram is independent of the uploaded picture, so a
                                    // card can show both, one or neither.
                                    string boardJson = ex.ExerciseBoardJson;
                                    if (!string.IsNullOrEmpty(boardJson))
                                    {
                                        try
                                        {
                                            // Malformed JSON throws and is caught below, and a
                                            // JSON null deserializes to null. Either way no
                                            // diagram is added.
                                            var eb = System.Text.Json.JsonSerializer.Deserialize<DrillBoard>(boardJson);
                                            // Boards with no elements, arrows or zones are
                                            // skipped, so an empty pitch never prints.
                                            if (eb != null &&
                                                (eb.Elements?.Any() == true || eb.Arrows?.Any() == true ||
                                                 eb.Zones?.Any() == true))
                                            {
                                                // 200 × 308 is the bitmap's pixel size, and the same
                                                // values cap the Image, so the diagram prints at its
                                                // rendered size.
                                                var bmp = RenderBoardToBitmap(eb, 200, 308);
                                                if (bmp != null)
                                                {
                                                    var pitchImg = new Image { Source = bmp, MaxWidth = 200, MaxHeight = 308 };
                                                    cell.Blocks.Add(new BlockUIContainer(pitchImg));
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                }
                            }
                            // Empty cells are added too, which keeps both columns present in every
                            // row.
                            tr.Cells.Add(cell);
                        }

                        rg.Rows.Add(tr);
                        table.RowGroups.Add(rg);
                        doc.Blocks.Add(table);
                    }
                }
                // The closing rule in the phase colour is added even when the phase has no
                // exercises.
                doc.Blocks.Add(MakeHRule(col));
            }

            return doc;
        }

        // ── Helpers ───────────────────────────────────────────────────────────

        /// <summary>
        /// Renders a DrillBoard onto a portrait pitch canvas with a penalty area
        /// and six-yard box at each end.
        /// </summary>
        private static RenderTargetBitmap? RenderBoardToBitmap(DrillBoard board, double W, double H)
        {
            // Any exception while building or rendering returns null, which the caller treats as
            // no diagram.
            try
            {
                var canvas = new Canvas { Width = W, Height = H };

                // Grass background
                var bg = new Shapes.Rectangle { Width = W, Height = H };
                bg.Fill = new SolidColorBrush(Color.FromRgb(22, 100, 52));
                canvas.Children.Add(bg);

                // Field markings
                double fieldW  = W * 0.72;
                // The marked field takes 72% of the width, centred: for W = 200, fieldW = 144 and
                // fieldX = 28, leaving 28 px of grass on each side.
                double fieldX  = (W - fieldW) / 2;
                // Goal lines sit 1% in from top and bottom. For H = 308 they fall at about 3.1 and
                // 304.9, with halfway at 154.
                double topY    = H * 0.01;   // top goalline
                double halfY   = H * 0.50;   // halfway
                double botY    = H * 0.99;   // bottom goalline
                double leftX   = fieldX;
                double rightX  = fieldX + fieldW;
                // All markings share one white brush at alpha 120 of 255, so they show as
                // translucent lines over the grass.
                var gc = new SolidColorBrush(Color.FromArgb(120, 255, 255, 255));

                // L and R are local functions that capture canvas and gc. R's first two arguments
                // are the rectangle's top-left corner.
                void L(double x1, double y1, double x2, double y2)
                {
                    var ln = new Shapes.Line { X1=x1,Y1=y1,X2=x2,Y2=y2,Stroke=gc,StrokeThickness=1.2 };
                    canvas.Children.Add(ln);
                }
                void R(double cx2, double cy2, double rw, double rh)
                {
                    var rc = new Shapes.Rectangle { Width=rw,Height=rh,Stroke=gc,StrokeThickness=1.2,Fill=System.Windows.Media.Brushes.Transparent };
                    canvas.Children.Add(rc);
                    Canvas.SetLeft(rc, cx2); Canvas.SetTop(rc, cy2);
                }

                // Pitch outer boundary
                L(leftX, topY, rightX, topY);
                L(leftX, botY, rightX, botY);
                L(leftX, topY, leftX,  botY);
                L(rightX, topY, rightX, botY);

                // Halfway line
                L(leftX, halfY, rightX, halfY);

                // Centre circle (r = 13% of field width)
                double circleR = fieldW * 0.13;
                var circ = new Shapes.Ellipse {
                    Width=circleR*2, Height=circleR*2,
                    Stroke=gc, StrokeThickness=1.2,
                    Fill=System.Windows.Media.Brushes.Transparent
                };
                canvas.Children.Add(circ);
                // Ellipses are placed by their bounding box, so subtracting circleR centres the
                // circle on the halfway point. For fieldW = 144, circleR ≈ 18.7.
                Canvas.SetLeft(circ, W/2-circleR); Canvas.SetTop(circ, halfY-circleR);

                // Penalty areas at both ends
                double penH = (botY - topY) * 0.16;
                // The penalty box is 16% of the goal-line-to-goal-line length deep and half the
                // field wide. On a 200 × 308 canvas that is about 48.3 × 72, starting at x = 64.
                double penW = fieldW * 0.50;
                double penX = W/2 - penW/2;
                R(penX, topY, penW, penH);
                R(penX, botY - penH, penW, penH);
                // 6-yard boxes
                double sixH = penH * 0.40, sixW = penW * 0.40;
                // The six-yard boxes are 40% of the penalty box in each direction, about 28.8 ×
                // 19.3, centred on W/2 and drawn inward from each goal line.
                R(W/2-sixW/2, topY, sixW, sixH);
                R(W/2-sixW/2, botY - sixH, sixW, sixH);

                // Zones
                if (board.Zones != null)
                {
                    // Later children paint over earlier ones. Zones go down first, then arrows,
                    // then elements, so players and cones stay visible above shaded areas and
                    // lines.
                    foreach (var zone in board.Zones)
                    {
                        double zw = zone.W * W, zh = zone.H * H;
                        // Zone X and Y are scaled by W and H and treated as the zone's centre: X =
                        // 0.5 and W = 0.2 on a 200-wide canvas give zw = 40 and a left edge at 80.
                        double zx = zone.X * W - zw/2, zy = zone.Y * H - zh/2;
                        Color zc;
                        // An unparsable colour string falls back to a fixed colour instead of
                        // abandoning the whole diagram.
                        try { zc = (Color)ColorConverter.ConvertFromString(zone.Color); }
                        catch { zc = Color.FromRgb(68,136,255); }
                        // The fill uses the zone colour at alpha 60, so markings show through,
                        // while the outline stays opaque.
                        var zb   = new SolidColorBrush(Color.FromArgb(60,zc.R,zc.G,zc.B));
                        var zbrd = new SolidColorBrush(zc);
                        // Circle zones become ellipses sized zw × zh; every other shape value
                        // draws a rectangle.
                        System.Windows.UIElement sh = zone.Shape==ZoneShape.Circle
                            ? new Shapes.Ellipse{Width=zw,Height=zh,Fill=zb,Stroke=zbrd,StrokeThickness=1.5}
                            : new Shapes.Rectangle{Width=zw,Height=zh,Fill=zb,Stroke=zbrd,StrokeThickness=1.5};
                        canvas.Children.Add(sh);
                        Canvas.SetLeft(sh,zx); Canvas.SetTop(sh,zy);
                    }
                }

                // Arrows
                if (board.Arrows != null)
                {
                    foreach (var a in board.Arrows)
                    {
                        // Arrow endpoints are scaled by the canvas size in the same way as zones.
                        double x1=a.X1*W, y1=a.Y1*H, x2=a.X2*W, y2=a.Y2*H;
                        var ac = a.Type==ArrowType.Dashed
                            ? new SolidColorBrush(Color.FromRgb(251,191,36))
                            : new SolidColorBrush(System.Windows.Media.Colors.White);
                        // Only Dashed arrows get the 5-on, 3-off dash pattern and the alternate
                        // colour; all other types draw solid white.
                        DoubleCollection? dash = a.Type==ArrowType.Dashed ? new DoubleCollection{5,3} : null;
                        var ln = new Shapes.Line {X1=x1,Y1=y1,X2=x2,Y2=y2,
                            Stroke=ac,StrokeThickness=1.8,StrokeDashArray=dash};
                        canvas.Children.Add(ln);
                        // The head is two 9 px strokes that leave the tip at angle ± 0.4 rad and
                        // point back toward the start. For an arrow pointing straight right (angle
                        // 0), their ends land about 8.3 px left of the tip and 3.5 px above and
                        // below it.
                        double angle = System.Math.Atan2(y2-y1,x2-x1), al = 9.0;
                        // NoArrow draws the shaft alone.
                        if (a.Type != ArrowType.NoArrow)
                        {
                            canvas.Children.Add(new Shapes.Line{X1=x2,Y1=y2,
                                X2=x2-al*System.Math.Cos(angle-0.4),Y2=y2-al*System.Math.Sin(angle-0.4),
                                Stroke=ac,StrokeThickness=1.8});
                            canvas.Children.Add(new Shapes.Line{X1=x2,Y1=y2,
                                X2=x2-al*System.Math.Cos(angle+0.4),Y2=y2-al*System.Math.Sin(angle+0.4),
                                Stroke=ac,StrokeThickness=1.8});
                        }
                    }
                }

                // Elements
                if (board.Elements != null)
                {
                    foreach (var el in board.Elements)
                    {
                        // Element positions are scaled by the canvas size and used as the
                        // element's centre.
                        double ex=el.X*W, ey=el.Y*H;
                        if (el.Type==DrillElementType.Cone)
                        {
                            // Cone and ball are text glyphs, and the fixed offsets roughly centre
                            // each glyph's box on the point.
                            var t = new TextBlock{Text="▲",FontSize=11,
                                Foreground=new SolidColorBrush(Color.FromRgb(255,165,0))};
                            canvas.Children.Add(t);
                            Canvas.SetLeft(t,ex-6); Canvas.SetTop(t,ey-8);
                        }
                        else if (el.Type==DrillElementType.Ball)
                        {
                            var t = new TextBlock{Text="●",FontSize=10,Foreground=Brushes.White};
                            canvas.Children.Add(t);
                            Canvas.SetLeft(t,ex-6); Canvas.SetTop(t,ey-7);
                        }
                        else if (el.Type==DrillElementType.Goal)
                        {
                            // Goal width is 16 px per GoalSize unit, and 0 or a negative size
                            // counts as 2. GoalSize 3 gives 48 px and GoalSize 0 gives 32 px; the
                            // height is always 8.
                            double gw=(el.GoalSize>0?el.GoalSize:2)*16, gh=8;
                            var g = new Shapes.Rectangle{Width=gw,Height=gh,
                                Stroke=Brushes.White,StrokeThickness=2,Fill=System.Windows.Media.Brushes.Transparent};
                            canvas.Children.Add(g);
                            Canvas.SetLeft(g,ex-gw/2); Canvas.SetTop(g,ey-gh/2);
                        }
                        else
                        {
                            // Every element type not matched above is drawn as a 14 px player
                            // disc. OrangePlayer and GreenPlayer get their own fills, and any
                            // other type gets the third colour.
                            double r=7;
                            Color pc = el.Type==DrillElementType.OrangePlayer ? Color.FromRgb(243,156,18)
                                       : el.Type==DrillElementType.GreenPlayer ? Color.FromRgb(0,220,100)
                                       : Color.FromRgb(52,152,219);
                            var circle = new Shapes.Ellipse{Width=r*2,Height=r*2,
                                Fill=new SolidColorBrush(pc),
                                Stroke=Brushes.White,StrokeThickness=1.5};
                            canvas.Children.Add(circle);
                            Canvas.SetLeft(circle,ex-r); Canvas.SetTop(circle,ey-r);
                            if (!string.IsNullOrEmpty(el.Label))
                            {
                                // The label is exactly as wide as the disc and centred, so short
                                // labels sit inside it. Green discs get dark text, all others
                                // white.
                                var lbl = new TextBlock{
                                    Text=el.Label,
                                    Foreground=el.Type==DrillElementType.GreenPlayer
                                        ? new SolidColorBrush(Color.FromRgb(0,80,30))
                                        : Brushes.White,
                                    FontSize=8, FontWeight=FontWeights.Bold,
                                    Width=r*2,TextAlignment=TextAlignment.Center};
                                canvas.Children.Add(lbl);
                                Canvas.SetLeft(lbl,ex-r); Canvas.SetTop(lbl,ey-r+1);
                            }
                        }
                    }
                }

                // The canvas is never placed in a window, so layout has to be run here. Without
                // Measure, Arrange and UpdateLayout its children would not be positioned when
                // rendered.
                canvas.Measure(new Size(W, H));
                canvas.Arrange(new Rect(0, 0, W, H));
                canvas.UpdateLayout();

                // W and H are cast to int, which truncates fractional sizes. At 96 dpi, one pixel
                // equals one device-independent unit.
                var rtb = new RenderTargetBitmap(
                    (int)W, (int)H, 96, 96,
                    PixelFormats.Pbgra32);
                rtb.Render(canvas);
                return rtb;
            }
            catch { return null; }
        }

        /// <summary>
        /// Wraps one styled Run in a paragraph with a small bottom margin; used for the section and
        /// phase headings and phase descriptions.
        /// </summary>
        private static Paragraph MakePara(string text, double size, FontWeight weight, Color color)
        {
            var p = new Paragraph { Margin = new Thickness(0, 0, 0, 2) };
            p.Inlines.Add(new Run(text) { FontSize = size, FontWeight = weight, Foreground = new SolidColorBrush(color) });
            return p;
        }

        /// <summary>
        /// An empty paragraph whose only visible part is a 1 px bottom border acts as a horizontal
        /// rule across the content width.
        /// </summary>
        private static Paragraph MakeHRule(Color color) => new()
        {
            BorderBrush = new SolidColorBrush(color),
            BorderThickness = new Thickness(0, 0, 0, 1),
            Margin = new Thickness(0, 0, 0, 5),
        };
    }
}
