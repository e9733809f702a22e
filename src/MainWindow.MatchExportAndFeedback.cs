/*
 * Builds the Excel export for one match and drives several small main-window behaviours. The
 * export writes an events sheet and a sheet of four heat-map grids, one per event kind. The
 * disciplinary table is re-sorted from the cached card rows, and the sort buttons are restyled to
 * show the active choice. A layout handler pushes the last tab to the right edge once widths are
 * known. Bug reports and suggestions first resolve an email from saved files, the email box or a
 * prompt, then post a form to the button's linked address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class MainWindow
    {
        /// <summary>
        /// Asks for a target path, then builds both sheets in memory and saves only at the end, so
        /// a failure anywhere leaves no partial file and shows one error box. A non-null
        /// filterPlayer limits both the events sheet and the zone sheet, which BuildZoneMap counts
        /// from this match alone, to that player's events.
        /// </summary>
        private void ExportSingleMatch(Match match, Player? filterPlayer)
        {
            string teamName = GetActiveSeason()?.TeamName ?? "Team";
            // Only the opponent's spaces become underscores in the suggested file name. The team
            // name is used as is.
            string opponent = match.Opponent.Replace(" ", "_");
            var saveDialog = new Microsoft.Win32.SaveFileDialog
            {
                Title      = "Export Match to Excel",
                Filter     = "Excel Workbook|*.xlsx",
                FileName   = $"{teamName}_vs_{opponent}_{match.MatchDate:yyyy-MM-dd}.xlsx",
                DefaultExt = ".xlsx",
            };
            // A cancelled or closed dialog returns false or null, and nothing is built.
            if (saveDialog.ShowDialog() != true) return;

            try
            {
                using var wb = new ClosedXML.Excel.XLWorkbook();
                var ws = wb.Worksheets.Add("Match");

                ws.Cell(1, 1).Value = $"{teamName} vs {match.Opponent} — {match.MatchDate:dd MMMM yyyy}";
                ws.Cell(1, 1).Style.Font.Bold = true;
                ws.Cell(1, 1).Style.Font.FontSize = 14;
                ws.Range(1, 1, 1, 5).Merge();

                ws.Cell(2, 1).Value = $"Result: {match.GoalsFor} – {match.GoalsAgainst}  |  {match.Type}";
                ws.Cell(2, 1).Style.Font.Bold = true;
                ws.Range(2, 1, 2, 5).Merge();

                // This assigns an empty list onto the match itself when Events is null, so the
                // LINQ below never runs on null.
                match.Events ??= new List<MatchEvent>();

                // جدول رخدادها
                ws.Cell(4, 1).Value = "Minute";      ws.Cell(4, 1).Style.Font.Bold = true;
                ws.Cell(4, 2).Value = "Event";        ws.Cell(4, 2).Style.Font.Bold = true;
                ws.Cell(4, 3).Value = "Player";       ws.Cell(4, 3).Style.Font.Bold = true;
                ws.Cell(4, 4).Value = "Details";      ws.Cell(4, 4).Style.Font.Bold = true;
                foreach (var h in new[] { ws.Cell(4, 1), ws.Cell(4, 2), ws.Cell(4, 3), ws.Cell(4, 4) })
                {
                    h.Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.FromHtml("#1A252F");
                    h.Style.Font.FontColor       = ClosedXML.Excel.XLColor.White;
                }

                // Events are saved newest first, so both branches reverse the saved order and the
                // sheet reads chronologically whether or not it is filtered.
                var events = filterPlayer == null
                    ? Enumerable.Reverse(match.Events).ToList()
                    : match.Events.Where(ev => ev.PlayerId == filterPlayer.Id).Reverse().ToList();

                // Data starts under the header row 4. The zebra fill below hits even rows, so the
                // 2nd, 4th and later events are shaded.
                int row = 5;
                foreach (var ev in events)
                {
                    var player = Players.FirstOrDefault(p => p.Id == ev.PlayerId);
                    ws.Cell(row, 1).Value = ev.Minute;
                    ws.Cell(row, 2).Value = ev.EventType;
                    // An event with no matching player is labelled "Opponent" only when it has no
                    // details. With details, the player cell is left blank and the details go in
                    // column 4.
                    ws.Cell(row, 3).Value = player?.DisplayName ?? (string.IsNullOrEmpty(ev.Details) ? "Opponent" : "");
                    ws.Cell(row, 4).Value = ev.Details ?? "";
                    if (row % 2 == 0)
                        for (int ci = 1; ci <= 4; ci++)
                            ws.Cell(row, ci).Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.FromHtml("#F8F9FA");
                    row++;
                }
                ws.Column(1).Width = 10;
                ws.Column(2).Width = 16;
                ws.Column(3).Width = 24;
                ws.Column(4).Width = 20;

                var ws2 = wb.Worksheets.Add("Zones");
                ws2.Cell(1, 1).Value = $"Zone Map — {teamName} vs {match.Opponent}  {match.MatchDate:dd/MM/yyyy}";
                ws2.Cell(1, 1).Style.Font.Bold = true;
                ws2.Cell(1, 1).Style.Font.FontSize = 12;
                ws2.Range(1, 1, 1, 18).Merge();

                // Each tuple holds the header label, the event key passed to BuildZoneMap, and the
                // base colour for the heat shading.
                var zoneGroups = new[]
                {
        ("Goals",      "Goal",      "#27AE60"),
        ("Chances",    "Chance",    "#9B59B6"),
        ("Assists",    "Assist",    "#2980B9"),
        ("Key Passes", "Key Pass",  "#E67E22"),
    };
                // Each block is 4 columns wide and the next starts 5 columns on, leaving one empty
                // column between. The blocks therefore sit at columns 1–4, 6–9, 11–14 and 16–19.
                int startCol = 1;
                foreach (var (label, eventKey, hexColor) in zoneGroups)
                {
                    int endCol = startCol + ShotMapCols - 1;   // فقط ۴ ستون
                    int hdrRow = 3;

                    ws2.Cell(hdrRow, startCol).Value = label;
                    ws2.Cell(hdrRow, startCol).Style.Font.Bold = true;
                    ws2.Cell(hdrRow, startCol).Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.FromHtml(hexColor);
                    ws2.Cell(hdrRow, startCol).Style.Font.FontColor = ClosedXML.Excel.XLColor.White;
                    ws2.Cell(hdrRow, startCol).Style.Alignment.Horizontal = ClosedXML.Excel.XLAlignmentHorizontalValues.Center;
                    ws2.Range(hdrRow, startCol, hdrRow, endCol).Merge();

                    // محاسبه ماتریس zone
                    var vals = BuildZoneMap(match, filterPlayer, eventKey);
                    // The block's largest count scales every cell's shading, so each block is
                    // shaded relative to itself and not to the other blocks.
                    int maxVal = 0;
                    // The loops read the matrix as 5 rows by 4 columns, which matches the four
                    // columns each block reserves.
                    for (int r = 0; r < ShotMapRows; r++)
                        for (int c = 0; c < ShotMapCols; c++)
                            if (vals[r, c] > maxVal) maxVal = vals[r, c];

                    for (int r = 0; r < ShotMapRows; r++)
                    {
                        for (int c = 0; c < ShotMapCols; c++)
                        {
                            // Grid rows go from the header row + 1, so rows 4–8 hold the five zone
                            // rows.
                            var cell = ws2.Cell(hdrRow + 1 + r, startCol + c);
                            int val = vals[r, c];

                            cell.Value = val;
                            cell.Style.Alignment.Horizontal = ClosedXML.Excel.XLAlignmentHorizontalValues.Center;
                            cell.Style.Alignment.Vertical = ClosedXML.Excel.XLAlignmentVerticalValues.Center;

                            // Zero cells, and every cell when the whole grid is zero, get the flat
                            // grey fill. This also keeps maxVal from being a divisor of zero.
                            if (val > 0 && maxVal > 0)
                            {
                                // Alpha ranges from 60 for the smallest nonzero share up to 255 at
                                // the maximum. For example, with maxVal 4 and val 1, 60 + 195·1/4
                                // = 108.75 truncates to 108.
                                int alpha = (int)(60 + 195.0 * val / maxVal);
                                var baseColor = System.Drawing.ColorTranslator.FromHtml(hexColor);
                                // Each channel is blended from white toward the base colour by
                                // alpha/255. Alpha 255 gives the base colour exactly, and lower
                                // alpha gives a paler tint.
                                int mr = 255 - ((255 - baseColor.R) * alpha / 255);
                                int mg = 255 - ((255 - baseColor.G) * alpha / 255);
                                int mb = 255 - ((255 - baseColor.B) * alpha / 255);
                                cell.Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.FromArgb(255, mr, mg, mb);
                                // Above alpha 160 the fill is dark enough for white text, which
                                // happens when val/maxVal exceeds about 0.51. For example, with
                                // maxVal 4 and val 3, alpha is 206 and the text turns white.
                                if (alpha > 160)
                                    cell.Style.Font.FontColor = ClosedXML.Excel.XLColor.White;
                            }
                            else
                            {
                                cell.Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.FromHtml("#F0F0F0");
                            }

                            cell.Style.Border.OutsideBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
                            cell.Style.Border.OutsideBorderColor = ClosedXML.Excel.XLColor.FromHtml("#CCCCCC");
                        }
                    }

                    for (int c = 0; c < ShotMapCols; c++)
                        ws2.Column(startCol + c).Width = 10;

                    // The extra column skipped here is the gap column, which keeps its default
                    // width.
                    startCol += 5;
                }

                // Row 3 holds the block headers and rows 4–8 the grids, matching the offsets used
                // above.
                ws2.Row(3).Height = 20;
                for (int r = 0; r < ShotMapRows; r++)
                    ws2.Row(4 + r).Height = 22;

                // Any exception from building or saving, such as a file already open elsewhere,
                // lands in the catch below as a message box.
                wb.SaveAs(saveDialog.FileName);
                MessageBox.Show("Exported!" + Environment.NewLine + saveDialog.FileName, "Done", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Export failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// This requires _cachedCardRows to be set before the call, because it is dereferenced
        /// without a null check. Any _discSort value other than "Yellow" or "Red" falls to the
        /// weighted default.
        /// </summary>
        private void ApplyDiscSort()
        {
            // The default weights a red as two yellows. For example, 3 yellows and 1 red scores 5,
            // which outranks 0 yellows and 2 reds at 4. OrderByDescending is stable, so ties keep
            // the cached order.
            var sorted = _discSort switch
            {
                "Yellow" => _cachedCardRows!.OrderByDescending(r => r.Yellow),
                "Red"    => _cachedCardRows!.OrderByDescending(r => r.Red),
                _        => _cachedCardRows!.OrderByDescending(r => r.Yellow + r.Red * 2),
            };
            // Only the top 15 rows are shown, and the list is materialised so the binding gets a
            // fixed snapshot.
            lstStatCards.ItemsSource = sorted.Take(15).ToList();

            // Each button's tag string must match the _discSort values used in the switch for the
            // highlight to land on the right button.
            foreach (var (tag, btn) in new[]
            {
                ("Default", btnSortDiscDefault),
                ("Yellow",  btnSortDiscYellow),
                ("Red",     btnSortDiscRed)
            })
            {
                // A button that does not exist yet is skipped, so this is safe to call before
                // every button is loaded.
                if (btn == null) continue;
                bool active = _discSort == tag;
                btn.Background = new System.Windows.Media.SolidColorBrush(
                    active ? System.Windows.Media.Color.FromRgb(41, 128, 185)
                           : System.Windows.Media.Color.FromRgb(236, 240, 241));
                btn.Foreground = active
                    ? System.Windows.Media.Brushes.White
                    : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));
                btn.FontWeight = active ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        /// <summary>
        /// The first descendant of type T in the visual tree below parent, searched depth first;
        /// null when there is none.
        /// </summary>
        private static T? FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T found) return found;
                var deeper = FindVisualChild<T>(child);
                if (deeper != null) return deeper;
            }
            return null;
        }

        /// <summary>
        /// Runs as a LayoutUpdated handler because tab widths are zero until layout has run. It
        /// retries on each layout pass until there is room, then unhooks itself.
        /// </summary>
        private void PushInfoTabRight(object? sender, EventArgs e)
        {
            // The flag stops a second margin from being added if a layout pass is already queued
            // when the handler detaches.
            if (_infoTabPushed) return;

            // پیدا کردن TabPanelی که واقعا تب‌ها را نشان می‌دهد
            var headerPanel = MainTabControl.Template?.FindName("HeaderPanel", MainTabControl) as TabPanel;
            if (headerPanel == null)
                headerPanel = FindVisualChild<TabPanel>(MainTabControl);
            if (headerPanel == null) return;

            // As in BtnInfoTab_Click, the last item is treated as the info tab. If it is not a
            // TabItem, nothing moves.
            var infoTab = MainTabControl.Items[MainTabControl.Items.Count - 1] as TabItem;
            if (infoTab == null) return;

            // جمیع عرض تب‌های عادی
            double total = 0;
            for (int i = 0; i < MainTabControl.Items.Count - 1; i++)
            {
                if (MainTabControl.Items[i] is TabItem t)
                    total += t.ActualWidth;
            }
            double infoW = infoTab.ActualWidth;
            double headerW = MainTabControl.ActualWidth;

            // The left margin fills the space left after all the tabs, keeping 20 units spare. For
            // example, a 1000-wide control with 600 of other tabs and a 100-wide info tab gets a
            // 280 margin.
            double extra = headerW - total - infoW - 20;
            // With no room to spare, such as during early layout when widths are still zero, the
            // handler stays hooked and tries again on the next pass.
            if (extra > 0)
            {
                infoTab.Margin = new Thickness(extra, 0, 0, 0);
                _infoTabPushed = true;
                MainTabControl.LayoutUpdated -= PushInfoTabRight;
            }
        }

        private void BtnInfoTab_Click(object sender, RoutedEventArgs e)
        {
            // آخرین تب همیشه تب اطلاعات است
            MainTabControl.SelectedIndex = MainTabControl.Items.Count - 1;
        }

        /// <summary>
        /// Returns the first non-blank email found, searching the candidate files in order and then
        /// settings.json. It returns null if none yields one.
        /// </summary>
        private string? GetRegisteredEmail()
        {
            // 1) Try registration info from other possible file names/locations
            var candidates = new[] { "registration.json", "user.json", "profile.json", "coach.json", "app_profile.json", "user_profile.json" };
            foreach (var c in candidates)
            {
                var p = Path.Combine(settingsPath, c);
                if (!File.Exists(p)) continue;
                try
                {
                    // A file that fails to parse, has a non-object root, or holds a non-string
                    // email value throws. The catch skips it and the search moves to the next
                    // file.
                    using var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(p));
                    var root = doc.RootElement;
                    // search for common names
                    foreach (var prop in root.EnumerateObject())
                    {
                        // Names are compared case-insensitively here, unlike the exact-name
                        // lookups in settings.json below.
                        if (prop.Name.Equals("email", StringComparison.OrdinalIgnoreCase) ||
                            prop.Name.Equals("coachemail", StringComparison.OrdinalIgnoreCase) ||
                            prop.Name.Equals("mail", StringComparison.OrdinalIgnoreCase))
                        {
                            // An empty or whitespace value here does not stop the search. Later
                            // properties and files are still tried.
                            var v = prop.Value.GetString()?.Trim();
                            if (!string.IsNullOrEmpty(v)) return v;
                        }
                    }
                }
                catch { }
            }

            // 2) Fallback to known coach email in assets/settings.json
            var settings = Path.Combine(settingsPath, "settings.json");
            if (File.Exists(settings))
            {
                try
                {
                    using var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(settings));
                    var root = doc.RootElement;
                    string? email = null;
                    // The else-if chain stops at the first key present, so an empty CoachEmail
                    // hides any coach_email or email key in the same file.
                    if (root.TryGetProperty("CoachEmail", out var elCoach)) email = elCoach.GetString();
                    else if (root.TryGetProperty("coach_email", out var el2)) email = el2.GetString();
                    else if (root.TryGetProperty("email", out var el3)) email = el3.GetString();
                    else if (root.TryGetProperty("Email", out var el4)) email = el4.GetString();
                    if (!string.IsNullOrWhiteSpace(email)) return email.Trim();
                }
                catch { }
            }

            return null;
        }

        private string? PromptForEmail()
        {
            // The window is owned by the main window and centred on it. ShowDialog below blocks
            // until it closes.
            var win = new Window { Title = "Enter your email", Width = 400, Height = 180, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this, ResizeMode = ResizeMode.NoResize, Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(26, 37, 47)) };
            var sp = new StackPanel { Margin = new Thickness(20) };
            sp.Children.Add(new TextBlock { Text = "Please enter your email address to send feedback:", Foreground = System.Windows.Media.Brushes.White, FontSize = 12, Margin = new Thickness(0, 0, 0, 10), TextWrapping = TextWrapping.Wrap });
            var tb = new TextBox { Height = 32, Padding = new Thickness(8, 4, 8, 4), FontSize = 12 };
            sp.Children.Add(tb);
            var btnPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            var btnOk = new Button { Content = "Continue", Width = 90, Height = 30, Margin = new Thickness(0, 0, 8, 0), IsDefault = true, Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(41, 128, 185)), Foreground = System.Windows.Media.Brushes.White, BorderThickness = new Thickness(0) };
            var btnCancel = new Button { Content = "Cancel", Width = 70, Height = 30, IsCancel = true, Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(70, 70, 70)), Foreground = System.Windows.Media.Brushes.White, BorderThickness = new Thickness(0) };
            btnPanel.Children.Add(btnOk); btnPanel.Children.Add(btnCancel);
            sp.Children.Add(btnPanel);
            win.Content = sp;

            // The result stays null if the window closes without a valid Continue, for example
            // through Cancel, Esc or the title-bar close.
            string? result = null;
            btnOk.Click += (s, e) =>
            {
                var v = tb.Text.Trim();
                // The only check is non-empty text containing '@'. Failing input leaves the window
                // open for another try.
                if (string.IsNullOrEmpty(v) || !v.Contains('@'))
                {
                    MessageBox.Show("Please enter a valid email address.", "Invalid email", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                result = v;
                // update the visible field and save settings
                if (txtCoachEmail != null) txtCoachEmail.Text = v;
                // The accepted email is written to the email field before saving, so the saved
                // settings pick it up.
                SaveMatchSettings();
                win.Close();
            };

            win.ShowDialog();
            return result;
        }

        /// <summary>
        /// Feedback buttons are recognised by name. Every other button simply opens the URL held in
        /// its Tag.
        /// </summary>
        private void BtnAboutLink_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button btn) return;
            // The Tag URL is both the POST target for feedback and the page opened if sending
            // fails.
            var url = btn.Tag as string ?? string.Empty;

            if (btn.Name == "btnReportBug" || btn.Name == "btnSuggestions")
            {
                // Prefer email stored in coach profile; fallback to settings; ask if missing
                string? email = GetRegisteredEmail() ?? txtCoachEmail?.Text?.Trim();

                if (string.IsNullOrEmpty(email))
                {
                    email = PromptForEmail();
                }

                // The prompt was cancelled, so no feedback window is shown.
                if (string.IsNullOrEmpty(email)) return;

                string type = btn.Name == "btnReportBug" ? "bug" : "suggestion";
                string prompt = btn.Name == "btnReportBug" ? "Describe the bug you found:" : "Describe your suggestion:";

                var input = new Window
                {
                    Title = btn.Name == "btnReportBug" ? "Report a Bug" : "Send a Suggestion",
                    Width = 460, Height = 260,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = this,
                    ResizeMode = ResizeMode.NoResize
                };

                var spIn = new StackPanel { Margin = new Thickness(16) };
                spIn.Children.Add(new TextBlock { Text = prompt, Margin = new Thickness(0, 0, 0, 6), FontWeight = FontWeights.SemiBold });
                var tbMsg = new TextBox
                {
                    Height = 100,
                    AcceptsReturn = true,
                    TextWrapping = TextWrapping.Wrap,
                    Padding = new Thickness(6),
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                };
                spIn.Children.Add(tbMsg);
                var pnBtn = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    Margin = new Thickness(0, 10, 0, 0)
                };
                var btnSend = new Button { Content = "Send", Width = 80, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
                var btnCancel = new Button { Content = "Cancel", Width = 80, IsCancel = true };
                pnBtn.Children.Add(btnSend);
                pnBtn.Children.Add(btnCancel);
                spIn.Children.Add(pnBtn);
                input.Content = spIn;

                btnSend.Click += async (s2, e2) =>
                {
                    var msg = tbMsg.Text.Trim();
                    // An empty message keeps the window open without sending.
                    if (string.IsNullOrEmpty(msg))
                    {
                        MessageBox.Show("Please enter a message.", "Empty message",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // Disabling Send during the await prevents double posts from repeated clicks.
                    btnSend.IsEnabled = false;
                    btnSend.Content = "Sending…";
                    try
                    {
                        var values = new Dictionary<string, string>
                        {
                            ["email"] = email!,
                            ["type"] = type,
                            ["message"] = msg,
                            ["version"] = "v1.0.1",
                        };
                        // The 10-second timeout makes a hung request throw, so it falls into the
                        // catch and opens the linked page instead.
                        using var http = new System.Net.Http.HttpClient();
                        http.Timeout = TimeSpan.FromSeconds(10);
                        var content = new System.Net.Http.FormUrlEncodedContent(values);
                        // An error status throws as well, so a rejected report also opens the page.
                        (await http.PostAsync(url, content)).EnsureSuccessStatusCode();
                        input.Close();
                        MessageBox.Show(
                            $"Thank you! Your {(type == "bug" ? "bug report" : "suggestion")} has been sent.",
                            "Sent", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch
                    {
                        // On any send failure, the window closes and the Tag URL is opened in the
                        // default browser. Errors from opening it are swallowed.
                        input.Close();
                        try
                        {
                            System.Diagnostics.Process.Start(
                                new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
                        }
                        catch { }
                    }
                    finally
                    {
                        // This restores the button even though the window has already closed on
                        // both paths.
                        btnSend.IsEnabled = true;
                        btnSend.Content = "Send";
                    }
                };

                input.ShowDialog();
                return;
            }

            try
            {
                // An empty Tag opens nothing. Failures while opening show the URL in a message
                // box.
                if (!string.IsNullOrEmpty(url))
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch
            {
                MessageBox.Show("Could not open: " + url);
            }
        }
    }
}
