/*
 * Runs the drill-board editor. It keeps three lists of board items in coordinates normalised to
 * the canvas size, turns them into WPF shapes on DrillCanvas, and serialises them into an Exercise
 * when the user saves. Canvas and shape mouse-down handlers only start an action, by recording its
 * origin in the drag, draw or resize fields. The window-level preview mouse-move handler then
 * applies each move from that origin, and a button release or a move with the button up clears
 * that state. Redraws rebuild the canvas from the lists, either fully or only the arrows. An
 * exercise passed in is loaded before anything is drawn, and the first full draw waits until the
 * canvas has been laid out.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Text.Json;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class ExerciseEditorWindow : Window
    {
        /// <summary>
        /// Exercises are stored as one JSON file each, named by the exercise Id, under the user's
        /// Documents folder. The constructor creates this folder, so saving can assume it exists.
        /// </summary>
        internal static readonly string LibraryPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "board4Football", "Exercises");

        /// <summary>
        /// Set only when an existing exercise is being edited. BuildExercise reuses its Id, so
        /// saving again overwrites the same library file instead of creating a new one.
        /// </summary>
        private readonly Exercise? _editingExercise;

        /// <summary>
        /// Filled by both the library save and add-to-plan with the exercise built from the form,
        /// and read by the caller after the window closes. It can still hold a value after Cancel
        /// if the exercise was saved to the library earlier.
        /// </summary>
        public Exercise? ResultExercise { get; private set; }
        /// <summary>
        /// Becomes true once the exercise has been written to the library in this session. Nothing
        /// resets it.
        /// </summary>
        public bool SavedToLibrary { get; private set; }

        /// <summary>
        /// The current tool key is either a button Tag passed through unchanged or the collapsed
        /// "Goal" or "Zone". Every mouse handler branches on this string, and shape handlers start
        /// drags only when it is "Pointer".
        /// </summary>
        private string _activeTool   = "Pointer";
        private int    _pendingGoalSize = 2; // 1=Small, 2=Regular, 3=Large

        /// <summary>
        /// Every board item keeps X, Y, W, H and control points as fractions (0 to 1) of the canvas
        /// size, so the layout follows the window size. Pixels exist only while drawing or handling
        /// the mouse, found by multiplying by ActualWidth or ActualHeight.
        /// </summary>
        private readonly List<DrillElement> _elements = new();
        private readonly List<DrillArrow>   _arrows   = new();
        private readonly List<DrillZone>    _zones    = new();

        /// <summary>
        /// Maps each element visual to its model. It is cleared on every full redraw and refilled
        /// by DrawElement, so it only holds visuals currently on the canvas.
        /// </summary>
        private readonly Dictionary<FrameworkElement, DrillElement> _elementMap = new();

        // Arrow drawing state
        private bool    _isDrawingArrow;
        /// <summary>
        /// Pixel position of the first click of a two-click arrow. It is read on the second click
        /// and means something only while _isDrawingArrow is true.
        /// </summary>
        private Point   _arrowStart;

        // Drag state
        private bool            _isDragging;
        /// <summary>
        /// The drag fields snapshot the mouse and the visual's position at mouse-down. Each move
        /// then computes the new position from that origin plus the total offset, instead of adding
        /// up small increments.
        /// </summary>
        private FrameworkElement? _dragVisual;
        private DrillElement?   _dragElement;
        private Point           _dragStartMouse;
        private double          _dragStartLeft;
        private double          _dragStartTop;

        // Arrow/zone drag state
        private DrillArrow?  _draggingArrow;
        /// <summary>
        /// Holds all six normalised arrow coordinates as they were at mouse-down. A move shifts
        /// each one by the same offset, so the whole arrow, control point included, moves without
        /// changing shape.
        /// </summary>
        private Point        _arrowDragStart;
        private double       _arrowDragX1, _arrowDragY1, _arrowDragX2, _arrowDragY2, _arrowDragCX, _arrowDragCY;
        private DrillZone?   _draggingZone;
        /// <summary>
        /// Zone move snapshot: the mouse position in pixels and the zone centre in normalised
        /// units.
        /// </summary>
        private Point        _zoneDragStart;
        private double       _zoneDragOrigX, _zoneDragOrigY;
        // Zone resize state
        private DrillZone?  _resizingZone;
        /// <summary>
        /// Zone resize snapshot: the mouse position in pixels and the zone's original normalised
        /// width and height.
        /// </summary>
        private Point       _resizeZoneStart;
        private double      _resizeZoneOrigW, _resizeZoneOrigH;
        // Arrow endpoint resize state
        private DrillArrow? _resizingArrow;
        private bool        _resizingArrowStart; // true=start(x1,y1), false=end(x2,y2)
        // Curve control-point handle drag state
        private DrillArrow?         _editingArrow;
        /// <summary>
        /// The move handler edits the control point only while both this handle and _editingArrow
        /// are set.
        /// </summary>
        private Ellipse?             _ctrlHandle;
        /// <summary>
        /// Dashed line from the first arrow click to the mouse. RedrawAll adds it back so it
        /// survives full redraws, and RedrawArrowsOnly leaves it alone.
        /// </summary>
        private Line?                _previewLine;
        /// <summary>
        /// Colour string given to every new zone. DrawZone parses it and falls back to a fixed
        /// colour if parsing fails.
        /// </summary>
        private string               _pendingZoneColor = "#4488FF";
        /// <summary>
        /// Base64 of the photo bytes. An empty string means no photo, and the value goes into the
        /// exercise unchanged on save.
        /// </summary>
        private string               _imageBase64 = string.Empty;
        /// <summary>
        /// True from a zone-tool mouse-down until the button is released. During that time
        /// _zonePreview shows the rectangle being dragged out.
        /// </summary>
        private bool                 _isDrawingZone;
        private Point                _zoneStart;
        /// <summary>
        /// Set by the zone buttons before they switch to the "Zone" tool, and copied onto each new
        /// zone.
        /// </summary>
        private ZoneShape            _pendingZoneShape = ZoneShape.Rectangle;
        /// <summary>
        /// Rectangle that follows the drag while a zone is being drawn. It is only feedback and is
        /// never stored in the board.
        /// </summary>
        private Rectangle?           _zonePreview;

        /// <summary>
        /// Loads an existing exercise into the form and the lists first. Nothing is drawn here
        /// because the canvas has no size yet; the first full draw runs on the canvas Loaded event.
        /// </summary>
        public ExerciseEditorWindow(object? phase = null, Exercise? existing = null)
        {
            InitializeComponent();
            _editingExercise = existing;
            // CreateDirectory returns without error when the folder already exists, so this runs
            // on every open.
            Directory.CreateDirectory(LibraryPath);
            if (existing != null) LoadExercise(existing);
            // Moves and releases are handled at window level with tunnelling preview events. A
            // drag therefore keeps tracking after the pointer leaves the pressed shape or the
            // canvas, and this handler runs before the shapes' own handlers.
            PreviewMouseMove      += Window_PreviewMouseMove;
            PreviewMouseLeftButtonUp += Window_PreviewMouseLeftButtonUp;
            // Redraw pitch lines once canvas has real size
            DrillCanvas.Loaded += (_, _) => RedrawAll();
            // Sets the initial status text and arrow cursor; the field's default value alone does
            // not update the label.
            SetActiveTool("Pointer");
        }

        /// <summary>
        /// Copies a stored exercise into the form controls and the board lists. Stored board
        /// coordinates are used as they are, since they are already normalised.
        /// </summary>
        private void LoadExercise(Exercise ex)
        {
            txtExName.Text = ex.Title;
            txtExDuration.Text = ex.DurationMinutes.ToString();
            txtExDescription.Text = ex.Description;
            // Selects the predefined category item whose text equals the stored category. If none
            // matches, the combo box is left with no selection.
            foreach (ComboBoxItem item in cmbCategory.Items)
                if (item.Content?.ToString() == ex.Category)
                { cmbCategory.SelectedItem = item; break; }

            // Load image if present
            if (!string.IsNullOrEmpty(ex.ImageBase64))
            {
                try
                {
                    // Stored before decoding, so the original string is still written back on save
                    // even if the bytes fail to decode as an image.
                    _imageBase64 = ex.ImageBase64;
                    byte[] bytes = Convert.FromBase64String(ex.ImageBase64);
                    var bmp = new System.Windows.Media.Imaging.BitmapImage();
                    using var ms = new System.IO.MemoryStream(bytes);
                    bmp.BeginInit();
                    bmp.StreamSource = ms;
                    // OnLoad makes EndInit read the whole stream into the bitmap. The MemoryStream
                    // can then be disposed when this block ends while the image stays usable.
                    bmp.CacheOption  = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bmp.EndInit();
                    // The preview is assigned when the window's Loaded event fires. Any decoding
                    // failure skips this and leaves the preview border collapsed.
                    this.Loaded += (_, _) => {
                        imgPreview.Source = bmp;
                        imgPreviewBorder.Visibility = Visibility.Visible;
                    };
                }
                catch { }
            }

            // Load board
            if (!string.IsNullOrEmpty(ex.ExerciseBoardJson))
            {
                try
                {
                    // Malformed board JSON is swallowed by the empty catch, so the editor opens
                    // with an empty board instead of failing.
                    var board = JsonSerializer.Deserialize<DrillBoard>(ex.ExerciseBoardJson);
                    if (board != null)
                    {
                        _elements.AddRange(board.Elements);
                        _arrows.AddRange(board.Arrows);
                        // A null Zones list is treated as no zones.
                        _zones.AddRange(board.Zones ?? new());
                        UpdateCounts();
                    }
                }
                catch { }
            }
        }

        // ── Tool selection ──────────────────────────────────────────

        private void ToolBtn_Click(object sender, RoutedEventArgs e)
        {
            // Goal and zone buttons share one tool each and differ only in the pending size or
            // shape they set first. All other tags, including the arrow types and "Pointer", are
            // used directly as the tool key.
            if (sender is not Button btn) return;
            var tag = btn.Tag as string;
            if (tag == null) return;
            // For example, "GoalL" sets size 3, and the next click places a goal that GoalDims
            // sizes at 80 by 22 px.
            if (tag == "GoalS") { _pendingGoalSize = 1; SetActiveTool("Goal"); return; }
            if (tag == "GoalM") { _pendingGoalSize = 2; SetActiveTool("Goal"); return; }
            if (tag == "GoalL") { _pendingGoalSize = 3; SetActiveTool("Goal"); return; }
            if (tag == "ZoneRect")  { _pendingZoneShape = ZoneShape.Rectangle; SetActiveTool("Zone"); return; }
            if (tag == "ZoneCircle"){ _pendingZoneShape = ZoneShape.Circle;    SetActiveTool("Zone"); return; }
            SetActiveTool(tag);
        }

        /// <summary>
        /// Switching tools abandons any half-drawn arrow or zone and removes its preview, so no
        /// state from one tool carries into the next click.
        /// </summary>
        private void SetActiveTool(string tool)
        {
            _activeTool     = tool;
            _isDrawingArrow = false;
            _isDrawingZone  = false;
            RemovePreviewLine();
            RemoveZonePreview();

            // Any size other than 1 or 3 is shown as M, matching the default branch of GoalDims.
            string goalLabel = _pendingGoalSize == 1 ? "S" : _pendingGoalSize == 3 ? "L" : "M";
            string zoneLabel = _pendingZoneShape == ZoneShape.Circle ? "Circle" : "Rectangle";
            // An unknown tool key is shown as its raw text.
            lblActiveTool.Text = tool switch
            {
                "BluePlayer"   => "🔵 Blue Player — click pitch to place",
                "OrangePlayer" => "🟠 Orange Player — click pitch to place",
                "GreenPlayer"  => "🟢 Green Player — click pitch to place",
                "Cone"         => "🔺 Cone — click pitch to place",
                "Ball"         => "⚽ Ball — click pitch to place",
                "Goal"         => $"⬜ Goal ({goalLabel}) — click pitch to place",
                "Zone"         => $"⬡ Zone ({zoneLabel}) — drag to draw",
                "NoArrow"      => "— Plain Line — click Start, then End",
                "Straight"     => "→ Straight Arrow — click Start, then End",
                "Curved"       => "⤵ Curved Arrow — click Start, then End",
                "Dashed"       => "- - Dashed Arrow — click Start, then End",
                "Pointer"      => "↖ Move / Select — drag elements  |  Right-click to delete",
                _              => tool
            };
            // Every placing or drawing tool uses the cross cursor.
            DrillCanvas.Cursor = tool == "Pointer" ? Cursors.Arrow : Cursors.Cross;
        }

        // ── Mouse events ────────────────────────────────────────────

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A move with the left button up means the release was not seen, for example when it
            // happened outside the window, so all drag state is cleared here as well.
            if (e.LeftButton != MouseButtonState.Pressed) { StopDrag(); return; }

            var pos = e.GetPosition(DrillCanvas);
            // Canvas size is read on every move so the normalised values match the current layout.
            double cw = DrillCanvas.ActualWidth, ch = DrillCanvas.ActualHeight;

            // Element drag. Clamping keeps the whole visual inside the canvas. On an 800 px wide
            // canvas, a 40 px player that started at left 100 and moved 30 px ends at left 130,
            // and its stored X is its centre: (130 + 20) / 800 = 0.1875.
            if (_isDragging && _dragVisual != null && _dragElement != null)
            {
                double dx = pos.X - _dragStartMouse.X;
                double dy = pos.Y - _dragStartMouse.Y;
                double newLeft = Math.Max(0, Math.Min(cw - _dragVisual.Width,  _dragStartLeft + dx));
                double newTop  = Math.Max(0, Math.Min(ch - _dragVisual.Height, _dragStartTop  + dy));
                Canvas.SetLeft(_dragVisual, newLeft);
                Canvas.SetTop(_dragVisual, newTop);
                _dragElement.X = (newLeft + _dragVisual.Width  / 2.0) / cw;
                _dragElement.Y = (newTop  + _dragVisual.Height / 2.0) / ch;
                // Only arrows are redrawn here. A full redraw would replace the visual on the
                // canvas with a new one, and later moves would then position a _dragVisual that is
                // no longer shown.
                RedrawArrowsOnly();
                e.Handled = true;
            }
            if (_draggingArrow != null)
            {
                // Offsets are converted to canvas fractions, then each of the six coordinates is
                // clamped to 0..1 on its own.
                double dx  = (pos.X - _arrowDragStart.X) / cw;
                double dy  = (pos.Y - _arrowDragStart.Y) / ch;
                _draggingArrow.X1     = Math.Max(0, Math.Min(1, _arrowDragX1  + dx));
                _draggingArrow.Y1     = Math.Max(0, Math.Min(1, _arrowDragY1  + dy));
                _draggingArrow.X2     = Math.Max(0, Math.Min(1, _arrowDragX2  + dx));
                _draggingArrow.Y2     = Math.Max(0, Math.Min(1, _arrowDragY2  + dy));
                _draggingArrow.CtrlX  = Math.Max(0, Math.Min(1, _arrowDragCX  + dx));
                _draggingArrow.CtrlY  = Math.Max(0, Math.Min(1, _arrowDragCY  + dy));
                RedrawArrowsOnly();
                e.Handled = true;
            }
            if (_draggingZone != null)
            {
                // A zone move changes only the centre. A full redraw works here because tracking
                // relies on the stored fields, not on the shape that was pressed.
                double dx = (pos.X - _zoneDragStart.X) / cw;
                double dy = (pos.Y - _zoneDragStart.Y) / ch;
                _draggingZone.X = Math.Max(0, Math.Min(1, _zoneDragOrigX + dx));
                _draggingZone.Y = Math.Max(0, Math.Min(1, _zoneDragOrigY + dy));
                RedrawAll();
                e.Handled = true;
            }
            if (_resizingZone != null)
            {
                // Zones are centred on X, Y, so moving the bottom-right corner by dx grows the
                // width by 2·dx and the centre stays put. A 40 px drag on an 800 px canvas gives
                // dx 0.05 and turns W 0.2 into 0.3. Width and height never drop below 0.02.
                double dx = (pos.X - _resizeZoneStart.X) / cw;
                double dy = (pos.Y - _resizeZoneStart.Y) / ch;
                _resizingZone.W = Math.Max(0.02, _resizeZoneOrigW + dx * 2);
                _resizingZone.H = Math.Max(0.02, _resizeZoneOrigH + dy * 2);
                RedrawAll();
                e.Handled = true;
            }
            if (_resizingArrow != null)
            {
                // The pressed endpoint jumps to the pointer position, and _resizingArrowStart
                // selects which coordinate pair is written.
                double nx = pos.X / cw, ny = pos.Y / ch;
                if (_resizingArrowStart) { _resizingArrow.X1 = nx; _resizingArrow.Y1 = ny; }
                else                     { _resizingArrow.X2 = nx; _resizingArrow.Y2 = ny; }
                RedrawAll();
                e.Handled = true;
            }
            // Control-point drag: the pointer position becomes the curve's control point, and the
            // arrows are redrawn with a new handle at that point.
            if (_editingArrow != null && _ctrlHandle != null)
            {
                _editingArrow.CtrlX = pos.X / cw;
                _editingArrow.CtrlY = pos.Y / ch;
                Canvas.SetLeft(_ctrlHandle, pos.X - 8);
                Canvas.SetTop(_ctrlHandle, pos.Y - 8);
                RedrawArrowsOnly();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Finishing a zone rectangle takes priority and returns early. Any other release ends
        /// whatever drag or resize was running.
        /// </summary>
        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDrawingZone && _zonePreview != null)
            {
                double cw = DrillCanvas.ActualWidth, ch = DrillCanvas.ActualHeight;
                var pos = e.GetPosition(DrillCanvas);
                // The rectangle is normalised whatever the drag direction. Pressing at (100,100)
                // and releasing at (40,180) gives x1 40, y1 100, w 60, h 80. On an 800×600 canvas
                // that stores X 0.0875, Y 0.2333, W 0.075, H 0.1333.
                double x1 = Math.Min(pos.X, _zoneStart.X), y1 = Math.Min(pos.Y, _zoneStart.Y);
                double w  = Math.Abs(pos.X - _zoneStart.X), h  = Math.Abs(pos.Y - _zoneStart.Y);
                // A rectangle 10 px or smaller in either direction is discarded, so a plain click
                // with the zone tool adds nothing.
                if (w > 10 && h > 10)
                    _zones.Add(new DrillZone
                    {
                        Shape = _pendingZoneShape,
                        X     = (x1 + w/2) / cw,
                        Y     = (y1 + h/2) / ch,
                        W     = w / cw,
                        H     = h / ch,
                        Color = _pendingZoneColor
                    });
                RemoveZonePreview(); _isDrawingZone = false;
                RedrawAll(); UpdateCounts();
                return;
            }
            StopDrag();
        }

        /// <summary>
        /// Clears every move and resize target, so the move handler skips all its branches. The
        /// arrow and zone drawing flags are kept separately and are not touched.
        /// </summary>
        private void StopDrag()
        {
            _isDragging      = false;
            _dragVisual      = null;
            _dragElement     = null;
            _draggingArrow   = null;
            _draggingZone    = null;
            _editingArrow    = null;
            _ctrlHandle      = null;
            _resizingZone    = null;
            _resizingArrow   = null;
        }

        // ── Canvas events ───────────────────────────────────────────

        private void DrillCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In Pointer mode the canvas does nothing itself. Drags start in the handlers attached
            // to each shape, and those handlers mark the event handled.
            if (_activeTool == "Pointer") return;
            var pos = e.GetPosition(DrillCanvas);
            double cw = DrillCanvas.ActualWidth, ch = DrillCanvas.ActualHeight;

            // Zone tool: only the start point and the preview are set here. The canvas MouseMove
            // stretches the preview, and the window's button-up handler creates the zone.
            if (_activeTool == "Zone")
            {
                _isDrawingZone = true;
                _zoneStart     = pos;
                _zonePreview   = new Rectangle
                {
                    Fill            = new SolidColorBrush(Color.FromArgb(40, 68, 136, 255)),
                    Stroke          = new SolidColorBrush(Color.FromArgb(180, 68, 136, 255)),
                    StrokeThickness = 2,
                    StrokeDashArray = new DoubleCollection { 4, 2 },
                    IsHitTestVisible = false
                };
                Canvas.SetLeft(_zonePreview, pos.X);
                Canvas.SetTop(_zonePreview, pos.Y);
                // ZIndex -1 keeps the preview above existing zones, which sit at -5, but below
                // markings, arrows and elements.
                Panel.SetZIndex(_zonePreview, -1);
                DrillCanvas.Children.Add(_zonePreview);
                e.Handled = true;
                return;
            }

            // Arrow tools: click-to-place start/end
            if (_activeTool is "Straight" or "Curved" or "Dashed" or "NoArrow")
            {
                // Arrows take two separate clicks, not a drag. The first click stores the start
                // and shows a dashed preview line that follows the mouse; the second creates the
                // arrow.
                if (!_isDrawingArrow)
                {
                    // First click: record start
                    _isDrawingArrow = true;
                    _arrowStart     = pos;
                    _previewLine    = new Line
                    {
                        Stroke          = new SolidColorBrush(Color.FromArgb(200, 255, 230, 0)),
                        StrokeThickness = 2,
                        StrokeDashArray = new DoubleCollection { 5, 3 },
                        IsHitTestVisible = false,
                        X1 = pos.X, Y1 = pos.Y, X2 = pos.X, Y2 = pos.Y
                    };
                    DrillCanvas.Children.Add(_previewLine);
                }
                else
                {
                    // Second click: finish arrow
                    double mx = (_arrowStart.X + pos.X) / 2;
                    // The default control point sits 50 px above the midpoint: from (100,200) to
                    // (300,200) it is (200,150), so a curved arrow bows upward. It is stored for
                    // every arrow type, but only curved arrows are drawn with it.
                    double my = (_arrowStart.Y + pos.Y) / 2 - 50;
                    _arrows.Add(new DrillArrow
                    {
                        Type  = _activeTool == "Curved"  ? ArrowType.Curved
                              : _activeTool == "Dashed"  ? ArrowType.Dashed
                              : _activeTool == "NoArrow" ? ArrowType.NoArrow
                              : ArrowType.Straight,
                        X1 = _arrowStart.X / cw, Y1 = _arrowStart.Y / ch,
                        X2 = pos.X / cw,         Y2 = pos.Y / ch,
                        CtrlX = mx / cw,         CtrlY = my / ch
                    });
                    // The flag is reset and the preview removed before RedrawAll, so RedrawAll
                    // does not add the preview back.
                    _isDrawingArrow = false;
                    RemovePreviewLine();
                    RedrawAll();
                }
                e.Handled = true;
                return;
            }

            // Element tools: single click places
            DrillElementType? type = _activeTool switch
            {
                "BluePlayer"  => DrillElementType.BluePlayer,
                "OrangePlayer"=> DrillElementType.OrangePlayer,
                "GreenPlayer" => DrillElementType.GreenPlayer,
                "Cone"        => DrillElementType.Cone,
                "Ball"        => DrillElementType.Ball,
                "Goal"        => DrillElementType.Goal,
                _             => null
            };
            // A tool key that maps to no element type places nothing.
            if (type == null) return;
            // Players are numbered per colour by counting that colour already on the board and
            // adding one: with two blue players present, the next blue one gets "3". Other
            // elements get an empty label. GoalSize is stored on every element, but only goals
            // read it.
            var el = new DrillElement
            {
                Type      = type.Value,
                X         = pos.X / cw,
                Y         = pos.Y / ch,
                Label     = type is DrillElementType.BluePlayer or DrillElementType.OrangePlayer or DrillElementType.GreenPlayer
                            ? (_elements.Count(x => x.Type == type.Value) + 1).ToString() : "",
                GoalSize  = _pendingGoalSize
            };
            _elements.Add(el);
            // The new element is drawn on its own rather than through a full redraw, so existing
            // visuals stay where they are.
            DrawElement(el);
            UpdateCounts();
            e.Handled = true;
        }

        /// <summary>
        /// Updates the arrow and zone previews only; no model data changes here.
        /// </summary>
        private void DrillCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDrawingArrow && _previewLine != null)
            {
                var pos = e.GetPosition(DrillCanvas);
                _previewLine.X2 = pos.X;
                _previewLine.Y2 = pos.Y;
            }
            if (_isDrawingZone && _zonePreview != null)
            {
                var pos = e.GetPosition(DrillCanvas);
                double x1 = Math.Min(pos.X, _zoneStart.X), y1 = Math.Min(pos.Y, _zoneStart.Y);
                double w  = Math.Abs(pos.X - _zoneStart.X), h  = Math.Abs(pos.Y - _zoneStart.Y);
                Canvas.SetLeft(_zonePreview, x1); Canvas.SetTop(_zonePreview, y1);
                // The preview is kept at least 4 px in each direction so it is visible right after
                // the press.
                _zonePreview.Width = Math.Max(w, 4); _zonePreview.Height = Math.Max(h, 4);
            }
        }

        /// <summary>
        /// Right-click cancels a pending arrow after its first click. Right-clicks on elements,
        /// zones and arrows are handled by the shapes themselves, which delete them.
        /// </summary>
        private void DrillCanvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_isDrawingArrow) { _isDrawingArrow = false; RemovePreviewLine(); }
        }

        /// <summary>
        /// Every position is a fraction of the canvas, so a resize only has to rebuild all visuals
        /// at the new scale.
        /// </summary>
        private void DrillCanvas_SizeChanged(object sender, SizeChangedEventArgs e) => RedrawAll();

        // ── Drawing ─────────────────────────────────────────────────

        private void RedrawAll()
        {
            // Full rebuild from the model lists. The draw order of pitch, zones, arrows, then
            // elements sets the default stacking, and ZIndex values set in the draw methods
            // override it. The preview line is added back so a half-drawn arrow survives a resize.
            DrillCanvas.Children.Clear();
            _elementMap.Clear();
            DrawPitchLines();
            foreach (var z in _zones)    DrawZone(z);
            foreach (var a in _arrows)   DrawArrow(a);
            foreach (var e in _elements) DrawElement(e);
            if (_previewLine != null)    DrillCanvas.Children.Add(_previewLine);
        }

        /// <summary>
        /// Draws one zone centred on its stored point and attaches its handlers. The handlers
        /// capture z, so they act on that zone object whenever they fire.
        /// </summary>
        private void DrawZone(DrillZone z)
        {
            double cw = DrillCanvas.ActualWidth, ch = DrillCanvas.ActualHeight;
            double cx = z.X * cw, cy = z.Y * ch, w = z.W * cw, h = z.H * ch;
            Color col;
            // A colour string that cannot be parsed falls back to a fixed colour instead of
            // throwing.
            try { col = (Color)ColorConverter.ConvertFromString(z.Color); }
            catch { col = Color.FromRgb(0x44, 0x88, 0xFF); }

            // Fill and outline share the zone's RGB, with a faint alpha for the fill and a much
            // stronger one for the outline.
            var fill   = new SolidColorBrush(Color.FromArgb(35,  col.R, col.G, col.B));
            var stroke = new SolidColorBrush(Color.FromArgb(180, col.R, col.G, col.B));

            FrameworkElement shape;
            if (z.Shape == ZoneShape.Circle)
            {
                var ell = new Ellipse { Width = w, Height = h, Fill = fill, Stroke = stroke, StrokeThickness = 2.5 };
                Canvas.SetLeft(ell, cx - w / 2);
                Canvas.SetTop(ell, cy - h / 2);
                shape = ell;
            }
            else
            {
                var rect = new System.Windows.Shapes.Rectangle { Width = w, Height = h, Fill = fill, Stroke = stroke, StrokeThickness = 2.5 };
                Canvas.SetLeft(rect, cx - w / 2);
                Canvas.SetTop(rect, cy - h / 2);
                shape = rect;
            }
            // ZIndex -5 puts zones below every other canvas item, so elements and arrows inside a
            // zone stay clickable.
            Panel.SetZIndex(shape, -5);
            shape.Cursor = Cursors.SizeAll;
            shape.MouseLeftButtonDown += (s, ev) =>
            {
                // With another tool active, the event is left unhandled and bubbles to the canvas,
                // so players or arrows can be placed on top of a zone.
                if (_activeTool != "Pointer") return;
                _draggingZone   = z;
                _zoneDragStart  = ev.GetPosition(DrillCanvas);
                _zoneDragOrigX  = z.X;
                _zoneDragOrigY  = z.Y;
                ev.Handled = true;
            };
            // Right-click deletes the zone whatever tool is active.
            shape.MouseRightButtonDown += (s, ev) =>
            {
                _zones.Remove(z);
                RedrawAll();
                UpdateCounts();
                ev.Handled = true;
            };
            DrillCanvas.Children.Add(shape);

            // Resize handle (bottom-right corner) shown in pointer mode
            if (_activeTool == "Pointer" && _draggingZone == null && _resizingZone == null && !_isDragging && _draggingArrow == null)
            {
                // Handles are built only while no drag or resize is running, so redraws during a
                // zone drag leave them out until a later full redraw. The 12 px handle is shifted
                // by 6 px so its centre sits on the corner (X + W/2, Y + H/2).
                double hx = (z.X + z.W / 2) * DrillCanvas.ActualWidth - 6;
                double hy = (z.Y + z.H / 2) * DrillCanvas.ActualHeight - 6;
                var handle = new Ellipse
                {
                    Width = 12, Height = 12,
                    Fill  = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255)),
                    Stroke = System.Windows.Media.Brushes.Gray, StrokeThickness = 1,
                    Cursor = Cursors.SizeNWSE, Tag = "zonehandle"
                };
                Canvas.SetLeft(handle, hx); Canvas.SetTop(handle, hy);
                // ZIndex 10 lifts the handle above its zone and the items drawn at the default
                // level.
                Panel.SetZIndex(handle, 10);
                handle.MouseLeftButtonDown += (s, ev) =>
                {
                    if (_activeTool != "Pointer") return;
                    _resizingZone      = z;
                    _resizeZoneStart   = ev.GetPosition(DrillCanvas);
                    _resizeZoneOrigW   = z.W;
                    _resizeZoneOrigH   = z.H;
                    ev.Handled = true;
                };
                DrillCanvas.Children.Add(handle);
            }
        }

        /// <summary>
        /// Removes the zone rectangle preview, if there is one, and clears the reference.
        /// </summary>
        private void RemoveZonePreview()
        {
            if (_zonePreview != null)
            {
                DrillCanvas.Children.Remove(_zonePreview);
                _zonePreview = null;
            }
        }

        /// <summary>
        /// Rebuilds only the arrow visuals, so element and zone visuals, including one being
        /// dragged, stay in place. It removes every Path (only curved arrows and their hit paths),
        /// arrowheads and lines tagged "arrow" except the preview, curve control handles and
        /// straight-arrow endpoint handles. Pitch markings are tagged "pitch" and stay. Cone
        /// triangles sit inside their own Canvas, so they are not direct children and are not
        /// matched.
        /// </summary>
        private void RedrawArrowsOnly()
        {
            DrillCanvas.Children.OfType<UIElement>()
                .Where(c => c is System.Windows.Shapes.Path ||
                            (c is Polygon pg && pg.Tag as string == "arrow") ||
                            (c is Line l && l != _previewLine && l.Tag as string == "arrow") ||
                            c is Ellipse el && (el.Tag as string == "ctrl" || el.Tag as string == "arrowhandle"))
                .ToList()
                .ForEach(r => DrillCanvas.Children.Remove(r));
            foreach (var a in _arrows) DrawArrow(a);
        }

        /// <summary>
        /// Draws football pitch markings directly onto the x:Name="DrillCanvas" Canvas.
        /// Called from RedrawAll() — always called during redraws.
        /// </summary>
        private void DrawPitchLines()
        {
            double cw = DrillCanvas.ActualWidth;
            double ch = DrillCanvas.ActualHeight;
            if (cw < 10) return; // canvas not yet laid out

            // Shared translucent brush for lines and spots. The boxes and the circle use their own
            // brushes with slightly different alpha.
            var lc = new SolidColorBrush(Color.FromArgb(60, 255, 255, 255));

            // Helper: line
            void L(double x1, double y1, double x2, double y2)
            {
                // Pitch markings ignore hit testing, so clicks pass through to the canvas and to
                // the items drawn over them.
                DrillCanvas.Children.Add(new Line
                {
                    X1 = x1, Y1 = y1, X2 = x2, Y2 = y2,
                    Stroke = lc, StrokeThickness = 1.5,
                    IsHitTestVisible = false, Tag = "pitch"
                });
            }

            // Helper: rect outline
            void R(double rx, double ry, double rw, double rh)
            {
                var rect = new System.Windows.Shapes.Rectangle
                {
                    Width = rw, Height = rh,
                    Stroke = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255)),
                    StrokeThickness = 1.5,
                    Fill = System.Windows.Media.Brushes.Transparent,
                    IsHitTestVisible = false, Tag = "pitch"
                };
                Canvas.SetLeft(rect, rx); Canvas.SetTop(rect, ry);
                DrillCanvas.Children.Add(rect);
            }

            // Helper: dot
            void Dot(double ox, double oy)
            {
                var d = new Ellipse
                {
                    Width = 5, Height = 5, Fill = lc,
                    IsHitTestVisible = false, Tag = "pitch"
                };
                Canvas.SetLeft(d, ox - 2.5); Canvas.SetTop(d, oy - 2.5);
                DrillCanvas.Children.Add(d);
            }

            // ── Pitch takes 55% of the canvas width, centred
            double pw  = cw * 0.55;
            // The pitch is centred horizontally and spans 4% to 96% of the height. On an 800×600
            // canvas that gives width 440, left edge 180, right edge 620, top 24 and bottom 576.
            double pad = (cw - pw) / 2;
            double ptop = ch * 0.04, pbot = ch * 0.96;
            double pl = pad, pr = pad + pw;

            // Touchlines and goal lines
            L(pl,  ptop, pr,  ptop);
            L(pl,  pbot, pr,  pbot);
            L(pl,  ptop, pl,  pbot);
            L(pr,  ptop, pr,  pbot);

            // Halfway line
            L(pl, ch * 0.5, pr, ch * 0.5);

            // Center circle (always round)
            double cr = pw * 0.13;
            DrillCanvas.Children.Add(new Ellipse
            {
                Width = cr * 2, Height = cr * 2,
                Stroke = new SolidColorBrush(Color.FromArgb(55, 255, 255, 255)),
                StrokeThickness = 1.5,
                Fill = System.Windows.Media.Brushes.Transparent,
                IsHitTestVisible = false, Tag = "pitch"
            });
            // The ellipse just added is the last child, so it is positioned through that index and
            // centred on the middle of the canvas. Its radius is 13% of the pitch width, 57.2 px
            // in the example above.
            Canvas.SetLeft(DrillCanvas.Children[DrillCanvas.Children.Count - 1], cw * 0.5 - cr);
            Canvas.SetTop(DrillCanvas.Children[DrillCanvas.Children.Count - 1],  ch * 0.5 - cr);

            // Penalty boxes
            double boxH = (pbot - ptop) * 0.16;
            // Penalty boxes are 16% of the pitch height deep and half the pitch width wide, 88.32
            // by 220 px in the example, and centred on the canvas.
            double boxW = pw * 0.50;
            double boxL = cw * 0.5 - boxW / 2;

            R(boxL, ptop,       boxW, boxH);
            R(boxL, pbot-boxH,  boxW, boxH);

            // 6-yard boxes
            double sixH = boxH * 0.4, sixW = boxW * 0.4;
            // Six-yard boxes are 40% of the penalty box in each direction and share its centre
            // line.
            double sixL = cw * 0.5 - sixW / 2;
            R(sixL, ptop,    sixW, sixH);
            R(sixL, pbot-sixH, sixW, sixH);

            // Penalty spots
            Dot(cw * 0.5, ptop    + boxH * 0.75);
            // Penalty spots sit three quarters of the box depth in from each goal line; the third
            // dot is the centre spot.
            Dot(cw * 0.5, pbot    - boxH * 0.75);
            Dot(cw * 0.5, ch * 0.5);
        }

        /// <summary>
        /// Draws one arrow from its normalised coordinates, with a wide transparent hit target for
        /// selecting, dragging and deleting. Straight, dashed and plain types use lines; curved
        /// ones use a quadratic Bézier through the control point.
        /// </summary>
        private void DrawArrow(DrillArrow a)
        {
            double cw = DrillCanvas.ActualWidth, ch = DrillCanvas.ActualHeight;
            double fx = a.X1*cw, fy = a.Y1*ch, tx = a.X2*cw, ty = a.Y2*ch;
            // Dashed arrows get their own colour. Everything else starts with the default colour,
            // and plain lines override it below.
            var col = a.Type == ArrowType.Dashed ? new SolidColorBrush(Color.FromRgb(0xFB,0xBF,0x24))
                                                  : new SolidColorBrush(Color.FromRgb(255,255,255));
            if (a.Type != ArrowType.Curved)
            {
                // The visible line can still be hit, but the wider transparent hit line is added
                // after it, lies on top, and takes most clicks.
                var line = new Line { X1=fx,Y1=fy,X2=tx,Y2=ty,Stroke=col,StrokeThickness=2.5,Tag="arrow" };
                if (a.Type == ArrowType.Dashed) line.StrokeDashArray = new DoubleCollection { 6, 3 };
                if (a.Type == ArrowType.NoArrow) line.Stroke = new SolidColorBrush(Color.FromRgb(0xC8,0xC8,0xC8));
                line.MouseRightButtonDown += (s, ev) => { _arrows.Remove(a); RedrawAll(); UpdateCounts(); ev.Handled = true; };

                // Hit target: thick invisible line on top for easy selection
                var hitLine = new Line { X1=fx,Y1=fy,X2=tx,Y2=ty,
                    Stroke=System.Windows.Media.Brushes.Transparent, StrokeThickness=18,
                    Tag="arrow", Cursor=System.Windows.Input.Cursors.SizeAll };
                // A left press starts a whole-arrow move by saving all six coordinates; the window
                // move handler applies the offset.
                hitLine.MouseLeftButtonDown += (s, ev) =>
                {
                    if (_activeTool != "Pointer") return;
                    _draggingArrow      = a;
                    _arrowDragStart     = ev.GetPosition(DrillCanvas);
                    _arrowDragX1  = a.X1;  _arrowDragY1  = a.Y1;
                    _arrowDragX2  = a.X2;  _arrowDragY2  = a.Y2;
                    _arrowDragCX  = a.CtrlX; _arrowDragCY = a.CtrlY;
                    ev.Handled = true;
                };
                hitLine.MouseRightButtonDown += (s, ev) =>
                {
                    _arrows.Remove(a);
                    RedrawAll();
                    UpdateCounts();
                    ev.Handled = true;
                };

                // 2 endpoint handles visible when in Pointer mode
                if (_activeTool == "Pointer" && _draggingArrow == null && _resizingArrow == null && !_isDragging && _draggingZone == null)
                {
                    // Each 10 px handle is centred on one endpoint and records which end it
                    // controls. ZIndex 60 keeps it above the hit line so it can be grabbed.
                    void AddHandle(double hx, double hy, bool isStart)
                    {
                        var h = new Ellipse
                        {
                            Width = 10, Height = 10,
                            Fill   = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255)),
                            Stroke = System.Windows.Media.Brushes.Gray, StrokeThickness = 1,
                            Cursor = Cursors.Cross, Tag = "arrowhandle"
                        };
                        Canvas.SetLeft(h, hx - 5); Canvas.SetTop(h, hy - 5);
                        Panel.SetZIndex(h, 60);
                        h.MouseLeftButtonDown += (s, ev) =>
                        {
                            if (_activeTool != "Pointer") return;
                            _resizingArrow    = a;
                            _resizingArrowStart = isStart;
                            ev.Handled = true;
                        };
                        DrillCanvas.Children.Add(h);
                    }
                    AddHandle(fx, fy, true);
                    AddHandle(tx, ty, false);
                }

                DrillCanvas.Children.Add(line);
                DrillCanvas.Children.Add(hitLine);
                // Plain lines get no head. The head is added after the lines so it draws above
                // them.
                if (a.Type != ArrowType.NoArrow) DrawArrowhead(fx, fy, tx, ty, col);
            }
            else
            {
                // Curved arrows: the visible path ignores hits, and a 12 px transparent path with
                // the same geometry receives them instead.
                double cx = a.CtrlX * cw, cy = a.CtrlY * ch;
                var path = new System.Windows.Shapes.Path
                {
                    Stroke = col, StrokeThickness = 2.5, Fill = System.Windows.Media.Brushes.Transparent,
                    IsHitTestVisible = false,
                    Data = new System.Windows.Media.PathGeometry(new[]
                    {
                        new System.Windows.Media.PathFigure(new Point(fx,fy),
                            new[] { new System.Windows.Media.QuadraticBezierSegment(new Point(cx,cy), new Point(tx,ty), true) }, false)
                    })
                };

                // ── Wide invisible hit target ──
                var hitPath = new System.Windows.Shapes.Path
                {
                    Stroke = System.Windows.Media.Brushes.Transparent, StrokeThickness = 12,
                    Fill   = System.Windows.Media.Brushes.Transparent,
                    Cursor = System.Windows.Input.Cursors.SizeAll,
                    Data   = new System.Windows.Media.PathGeometry(new[]
                    {
                        new System.Windows.Media.PathFigure(new Point(fx,fy),
                            new[] { new System.Windows.Media.QuadraticBezierSegment(new Point(cx,cy), new Point(tx,ty), true) }, false)
                    })
                };
                hitPath.MouseRightButtonDown += (s, ev) =>
                {
                    _arrows.Remove(a);
                    RedrawAll();
                    UpdateCounts();
                    ev.Handled = true;
                };
                hitPath.MouseLeftButtonDown += (s, ev) =>
                {
                    if (_activeTool != "Pointer") return;
                    _draggingArrow  = a;
                    _arrowDragStart = ev.GetPosition(DrillCanvas);
                    _arrowDragX1    = a.X1; _arrowDragY1 = a.Y1;
                    _arrowDragX2    = a.X2; _arrowDragY2 = a.Y2;
                    _arrowDragCX    = a.CtrlX; _arrowDragCY = a.CtrlY;
                    ev.Handled = true;
                };
                // The hit path is added first. The visible path still draws on top but does not
                // block clicks.
                DrillCanvas.Children.Add(hitPath);
                DrillCanvas.Children.Add(path);
                // A quadratic Bézier ends tangent to the line from the control point to the end
                // point, so the head is aimed from (cx, cy) instead of from the start.
                DrawArrowhead(cx, cy, tx, ty, col);

                // The control-point handle is drawn for every curved arrow whatever the tool, but
                // it responds only in Pointer mode. RedrawArrowsOnly finds it by its "ctrl" tag.
                var handle = new Ellipse
                {
                    Width = 16, Height = 16, Tag = "ctrl",
                    Fill  = new SolidColorBrush(Color.FromArgb(210, 255, 220, 0)),
                    Stroke = System.Windows.Media.Brushes.White, StrokeThickness = 1.5,
                    Cursor = Cursors.Hand
                };
                Canvas.SetLeft(handle, cx - 8); Canvas.SetTop(handle, cy - 8);
                Panel.SetZIndex(handle, 50);
                handle.MouseLeftButtonDown += (s, ev) =>
                {
                    if (_activeTool != "Pointer") return;
                    _editingArrow = a; _ctrlHandle = handle;
                    ev.Handled = true;
                };
                DrillCanvas.Children.Add(handle);
            }
        }

        /// <summary>
        /// Builds a filled triangle with its tip at the end point and two 12 px wings set 2.5
        /// radians either side of the arrow direction, so the wings point back along the line. For
        /// a rightward arrow (angle 0), the wings land about 9.6 px behind the tip and 7.2 px above
        /// and below it. The "arrow" tag lets RedrawArrowsOnly remove the head.
        /// </summary>
        private void DrawArrowhead(double fx, double fy, double tx, double ty, System.Windows.Media.Brush color)
        {
            double angle = Math.Atan2(ty - fy, tx - fx), sz = 12;
            var ap = new Polygon
            {
                Fill = color, IsHitTestVisible = false, Tag = "arrow",
                Points = new PointCollection {
                    new Point(tx, ty),
                    new Point(tx + sz*Math.Cos(angle+2.5), ty + sz*Math.Sin(angle+2.5)),
                    new Point(tx + sz*Math.Cos(angle-2.5), ty + sz*Math.Sin(angle-2.5))
                }
            };
            DrillCanvas.Children.Add(ap);
        }

        // ── Element visuals ─────────────────────────────────────────

        private const double PlayerSize = 40;  // circle diameter px
        private const double ConeBase   = 22;  // cone base width px
        private const double BallSize   = 22;  // ball circle diameter px

        /// <summary>
        /// Goal sizes 1 and 3 pick the small and large pixel sizes. Every other value, including 2
        /// or an unset 0, falls back to the regular size.
        /// </summary>
        private static (double w, double h) GoalDims(int size) => size switch
        {
            1 => (40,  12),   // Small
            3 => (80,  22),   // Large
            _ => (60,  16)    // Regular (default)
        };

        /// <summary>
        /// Builds one element visual centred on its normalised point, attaches drag and delete
        /// handlers, and records it in _elementMap. Sizes are fixed in pixels, so items keep their
        /// size when the canvas resizes; only their positions change.
        /// </summary>
        private void DrawElement(DrillElement el)
        {
            // Guard: skip if canvas not laid out yet
            double cw = DrillCanvas.ActualWidth, ch = DrillCanvas.ActualHeight;
            // Before layout the canvas width is 0, so nothing is drawn; the redraws on canvas
            // Loaded and SizeChanged add the element later.
            if (cw < 10) return;

            // Anchor = element centre in canvas pixels
            double cx = el.X * cw;
            double cy = el.Y * ch;

            FrameworkElement visual;

            switch (el.Type)
            {
                // ────────────────────────────────────────────────────
                // GOAL — white outlined rectangle
                // ────────────────────────────────────────────────────
                case DrillElementType.Goal:
                {
                    var (w, h) = GoalDims(el.GoalSize);
                    var rect = new System.Windows.Shapes.Rectangle
                    {
                        Width  = w, Height = h,
                        Fill   = System.Windows.Media.Brushes.Transparent,
                        Stroke = System.Windows.Media.Brushes.White,
                        StrokeThickness = 3,
                        Tag = el, Cursor = Cursors.SizeAll
                    };
                    Canvas.SetLeft(rect, cx - w / 2);
                    Canvas.SetTop(rect,  cy - h / 2);
                    visual = rect;
                    break;
                }

                // ────────────────────────────────────────────────────
                // CONE — amber triangle
                // ────────────────────────────────────────────────────
                case DrillElementType.Cone:
                {
                    double sz = ConeBase;
                    // The transparent background makes the whole square hit-testable, not only the
                    // triangle, and Tag holds the element model.
                    var c = new Canvas { Width = sz, Height = sz, Tag = el, Cursor = Cursors.SizeAll };
                    c.Background = System.Windows.Media.Brushes.Transparent;
                    c.Children.Add(new System.Windows.Shapes.Polygon
                    {
                        Points = new System.Windows.Media.PointCollection {
                            new Point(sz / 2, 0), new Point(0, sz), new Point(sz, sz)
                        },
                        Fill   = new System.Windows.Media.SolidColorBrush(
                                     System.Windows.Media.Color.FromRgb(245, 158, 11)),
                        Stroke = System.Windows.Media.Brushes.White,
                        StrokeThickness = 1.5
                    });
                    Canvas.SetLeft(c, cx - sz / 2);
                    Canvas.SetTop(c,  cy - sz / 2);
                    visual = c;
                    break;
                }

                // ────────────────────────────────────────────────────
                // BALL — dark circle with ⚽
                // ────────────────────────────────────────────────────
                case DrillElementType.Ball:
                {
                    double sz = BallSize;
                    // The inner shapes ignore hits, so every click lands on the Grid, which
                    // carries the handlers.
                    var c = new Grid { Width = sz, Height = sz, Tag = el, Cursor = Cursors.SizeAll };
                    c.Background = System.Windows.Media.Brushes.Transparent;
                    c.Children.Add(new Ellipse {
                        Width = sz, Height = sz,
                        Fill   = new System.Windows.Media.SolidColorBrush(
                                     System.Windows.Media.Color.FromRgb(30, 30, 30)),
                        Stroke = System.Windows.Media.Brushes.White,
                        StrokeThickness = 1.5,
                        IsHitTestVisible = false
                    });
                    c.Children.Add(new TextBlock {
                        Text = "⚽", FontSize = 12,
                        IsHitTestVisible = false,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment   = VerticalAlignment.Center
                    });
                    Canvas.SetLeft(c, cx - sz / 2);
                    Canvas.SetTop(c,  cy - sz / 2);
                    visual = c;
                    break;
                }

                // ────────────────────────────────────────────────────
                // PLAYERS — coloured filled circle with white outline + number
                // ────────────────────────────────────────────────────
                default:
                {
                    double sz = PlayerSize;
                    // Blue and green players get their own fills; every other type reaching this
                    // branch, OrangePlayer included, gets the third.
                    var fill = el.Type == DrillElementType.BluePlayer
                        ? System.Windows.Media.Color.FromRgb(37,  99,  235)
                        : el.Type == DrillElementType.GreenPlayer
                        ? System.Windows.Media.Color.FromRgb(0,  220, 100)
                        : System.Windows.Media.Color.FromRgb(234,  88,  12);

                    var container = new Grid
                    {
                        Width = sz, Height = sz,
                        Tag = el,  Cursor = Cursors.SizeAll
                    };
                    container.Background = System.Windows.Media.Brushes.Transparent;

                    // Coloured circle
                    var circle = new Ellipse
                    {
                        Width  = sz, Height = sz,
                        Fill   = new System.Windows.Media.SolidColorBrush(fill),
                        Stroke = System.Windows.Media.Brushes.White,
                        StrokeThickness = 2,
                        IsHitTestVisible = false
                    };
                    container.Children.Add(circle);

                    // Number
                    var label = new TextBlock
                    {
                        Text = el.Label,
                        Foreground = System.Windows.Media.Brushes.White,
                        FontWeight = FontWeights.Bold,
                        FontSize   = 14,
                        IsHitTestVisible = false,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment   = VerticalAlignment.Center
                    };
                    container.Children.Add(label);

                    Canvas.SetLeft(container, cx - sz / 2);
                    Canvas.SetTop(container,  cy - sz / 2);
                    visual = container;
                    break;
                }
            }

            // Shared drag + delete handlers
            visual.MouseLeftButtonDown += (s, ev) =>
            {
                // Outside Pointer mode the press is left unhandled. It bubbles to the canvas,
                // which places the current tool's item at that spot.
                if (_activeTool != "Pointer") { ev.Handled = false; return; }
                _isDragging      = true;
                _dragVisual      = visual;
                _dragElement     = el;
                _dragStartMouse  = ev.GetPosition(DrillCanvas);
                // The start position comes from the visual's own Canvas offsets, which were set to
                // the centre minus half the size.
                _dragStartLeft   = Canvas.GetLeft(visual);
                _dragStartTop    = Canvas.GetTop(visual);
                // ZIndex 99 raises the dragged visual above arrows and handles. The next full
                // redraw builds it again at the default level.
                Panel.SetZIndex(visual, 99);
                ev.Handled = true;
            };
            visual.MouseRightButtonDown += (s, ev) =>
            {
                // Any drag is stopped first so the move handler stops writing into the removed
                // element. Right-click deletes whatever tool is active.
                StopDrag();
                _elements.Remove(el);
                RedrawAll();
                UpdateCounts();
                ev.Handled = true;
            };

            DrillCanvas.Children.Add(visual);
            _elementMap[visual] = el;
        }
/// <summary>
/// Removes the dashed arrow preview and clears the field so RedrawAll no longer adds it back.
/// </summary>
private void RemovePreviewLine()
        {
            if (_previewLine != null)
            {
                DrillCanvas.Children.Remove(_previewLine);
                _previewLine = null;
            }
        }

        // ── Stats / controls ────────────────────────────────────────

        private void UpdateCounts()
        {
            // The element count covers players, cones, balls and goals together.
            lblElementCount.Text = $"Elements: {_elements.Count}  Zones: {_zones.Count}";
            lblArrowCount.Text   = $"Arrows: {_arrows.Count}";
        }

        /// <summary>
        /// Does nothing on an empty board; otherwise asks for confirmation. The drawing flags are
        /// reset. The preview line only needs its reference dropped, because RedrawAll clears every
        /// canvas child.
        /// </summary>
        private void BtnClearAll_Click(object sender, RoutedEventArgs e)
        {
            if (_elements.Count == 0 && _arrows.Count == 0 && _zones.Count == 0) return;
            if (MessageBox.Show("Clear all?", "Clear Board", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                _elements.Clear(); _arrows.Clear(); _zones.Clear();
                _isDrawingArrow = false; _isDrawingZone = false;
                _previewLine    = null;
                RedrawAll(); UpdateCounts();
            }
        }

        // ── Image add ────────────────────────────────────────────────

        private void BtnAddImage_Click(object sender, RoutedEventArgs e)
        {
            // The chosen file's raw bytes are stored as Base64 for the exercise, while the preview
            // loads the image from the file path.
            var dlg = new OpenFileDialog
            {
                Title  = "Select Exercise Photo",
                Filter = "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All Files|*.*"
            };
            // ShowDialog returns false or null when the dialog is cancelled; only true continues.
            if (dlg.ShowDialog() != true) return;
            try
            {
                byte[] bytes = System.IO.File.ReadAllBytes(dlg.FileName);
                _imageBase64 = Convert.ToBase64String(bytes);
                var bmp = new BitmapImage(new Uri(dlg.FileName));
                imgPreview.Source       = bmp;
                imgPreviewBorder.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception ex)
            {
                // A read or load failure is reported to the user. If reading the file fails, the
                // previous photo string is kept.
                System.Windows.MessageBox.Show("Could not load image: " + ex.Message);
            }
        }

        // ── Save / Cancel ───────────────────────────────────────────

        private Exercise? BuildExercise()
        {
            // Returns null after a message when the name is blank, and both save buttons stop
            // there.
            if (string.IsNullOrWhiteSpace(txtExName.Text))
            { System.Windows.MessageBox.Show("Please enter an exercise name."); return null; }
            // Duration falls back to 10 for text that is not an integer, such as "ten" or "7.5".
            // Category prefers the selected predefined item and otherwise takes the text typed
            // into the editable combo box. The board is serialised from copies of the three lists.
            var ex = new Exercise
            {
                Id              = _editingExercise?.Id ?? Guid.NewGuid(),
                Title           = txtExName.Text.Trim(),
                DurationMinutes = int.TryParse(txtExDuration.Text, out int d) ? d : 10,
                Description     = txtExDescription.Text.Trim(),
                Category        = (cmbCategory.SelectedItem as System.Windows.Controls.ComboBoxItem)?.Content?.ToString()
                                  ?? cmbCategory.Text,
                ExerciseBoardJson = JsonSerializer.Serialize(new DrillBoard
                {
                    Elements = new System.Collections.Generic.List<DrillElement>(_elements),
                    Arrows   = new System.Collections.Generic.List<DrillArrow>(_arrows),
                    Zones    = new System.Collections.Generic.List<DrillZone>(_zones)
                }),
                ImageBase64 = _imageBase64
            };
            return ex;
        }

        /// <summary>
        /// Writes the exercise to &lt;Id&gt;.json in the library, replacing any file of that name,
        /// and keeps the window open. The two properties let the caller see the save after the
        /// window closes.
        /// </summary>
        private void BtnSaveToLibrary_Click(object sender, RoutedEventArgs e)
        {
            var ex = BuildExercise();
            if (ex == null) return;
            string path = System.IO.Path.Combine(LibraryPath, $"{ex.Id}.json");
            System.IO.File.WriteAllText(path, JsonSerializer.Serialize(ex, new JsonSerializerOptions { WriteIndented = true }));
            SavedToLibrary = true;
            ResultExercise = ex;
            System.Windows.MessageBox.Show($"Exercise \"{ex.Title}\" saved to library!", "Saved");
        }

        /// <summary>
        /// Hands the exercise to the caller: setting DialogResult to true closes a window shown
        /// with ShowDialog and makes that call return true.
        /// </summary>
        private void BtnAddToPlan_Click(object sender, RoutedEventArgs e)
        {
            var ex = BuildExercise();
            if (ex == null) return;
            ResultExercise = ex;
            this.DialogResult = true;
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false. Results from an
        /// earlier library save stay on the properties.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e) => this.Close();
    }
}
