/*
 * Supplies the main window's formation slot tables, its local JSON storage for match settings and
 * players, and the roster handlers for add, edit, delete, the detail panel and the profile window.
 * GetSlotsForFormation turns a formation name into labelled positions on a 0–1 field grid.
 * LoadMatchSettings restores the stored squad size and then fills the formation combo box through
 * GetFormationsForCount. Players are held in the in-memory Players collection and also as one JSON
 * file per player, named by Id, under playersPath. LoadPlayers rebuilds the collection from those
 * files, and the add, edit and delete handlers keep each file and the collection in step. Settings
 * and player reads swallow errors so a bad file never stops the window, while player writes let
 * exceptions reach the caller.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FootballBoardV1.Models;

namespace FootballBoardV1
{
    public partial class MainWindow : Window
    {
        // ── Formation slot maps (field coordinates 0–1) ────────────────────────
        // ── Formations by occupied squad size (6–11) ────────────────────────
        public List<FormationSlot> GetSlotsForFormation(string formation)
        {
            // A fresh list is built on every call, so a caller may reorder or change it without
            // affecting the list another caller got.
            var slots = new List<FormationSlot>();
            // Full-size names count the goalkeeper as the leading 1, e.g. 1-4-3-3 is 1+4+3+3 = 11
            // slots. Small-sided names carry an NvN prefix and list outfield lines only, e.g. 7v7:
            // 3-2-1 is the GK plus 3+2+1 = 7 slots. A string must match a label exactly, including
            // the prefix, colon and spacing.
            switch (formation)
            {
                // ── 11 players ────────────────────────────────────────────────
                case "1-4-3-3":
                // default shares the 1-4-3-3 body, so an unknown, misspelled or null name returns
                // the 11-slot 1-4-3-3 rather than an empty list. A 7v7 name with a typo therefore
                // yields eleven slots.
                default:
                    // Each slot is a label, an x across the pitch and a y along it. The goalkeeper
                    // sits at 0.50, 0.90 in every formation and forwards sit around 0.16–0.20, so
                    // a smaller y is further up the pitch. Left-labelled slots take the smaller x,
                    // and mirrored pairs sum to 1.0, e.g. LB 0.12 and RB 0.88.
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("LB", 0.12, 0.72));
                    slots.Add(new FormationSlot("CB-L", 0.35, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.65, 0.72));
                    slots.Add(new FormationSlot("RB", 0.88, 0.72));
                    slots.Add(new FormationSlot("CM-L", 0.25, 0.50));
                    slots.Add(new FormationSlot("CM", 0.50, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.75, 0.50));
                    slots.Add(new FormationSlot("LW", 0.12, 0.20));
                    // The lone ST at 0.16 stands slightly ahead of the wingers at 0.20, so the
                    // front three form a shallow arrowhead.
                    slots.Add(new FormationSlot("ST", 0.50, 0.16));
                    slots.Add(new FormationSlot("RW", 0.88, 0.20));
                    break;
                // Wide players here use 0.10 and 0.90, a little wider than the 0.12 and 0.88 used
                // in 1-4-3-3.
                case "1-4-4-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("LB", 0.10, 0.72));
                    slots.Add(new FormationSlot("CB-L", 0.35, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.65, 0.72));
                    slots.Add(new FormationSlot("RB", 0.90, 0.72));
                    slots.Add(new FormationSlot("LM", 0.10, 0.50));
                    slots.Add(new FormationSlot("CM-L", 0.35, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.65, 0.50));
                    slots.Add(new FormationSlot("RM", 0.90, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.35, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.65, 0.20));
                    break;
                // The four rows sit at y 0.74, 0.57, 0.38 and 0.16, which places the two DMs
                // between the back four and the attacking three.
                case "1-4-2-3-1":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("LB", 0.12, 0.74));
                    slots.Add(new FormationSlot("CB-L", 0.35, 0.74));
                    slots.Add(new FormationSlot("CB-R", 0.65, 0.74));
                    slots.Add(new FormationSlot("RB", 0.88, 0.74));
                    slots.Add(new FormationSlot("DM-L", 0.35, 0.57));
                    slots.Add(new FormationSlot("DM-R", 0.65, 0.57));
                    slots.Add(new FormationSlot("LAM", 0.15, 0.38));
                    slots.Add(new FormationSlot("CAM", 0.50, 0.38));
                    slots.Add(new FormationSlot("RAM", 0.85, 0.38));
                    slots.Add(new FormationSlot("ST", 0.50, 0.16));
                    break;
                case "1-3-5-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.73));
                    slots.Add(new FormationSlot("CB", 0.50, 0.73));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.73));
                    // The wing-backs at x 0.08 and 0.92 share the midfield row at 0.52 with the
                    // three central midfielders, making a line of five.
                    slots.Add(new FormationSlot("LWB", 0.08, 0.52));
                    slots.Add(new FormationSlot("CM-L", 0.30, 0.52));
                    slots.Add(new FormationSlot("CM", 0.50, 0.52));
                    slots.Add(new FormationSlot("CM-R", 0.70, 0.52));
                    slots.Add(new FormationSlot("RWB", 0.92, 0.52));
                    slots.Add(new FormationSlot("ST-L", 0.35, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.65, 0.20));
                    break;
                case "1-3-4-3":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.73));
                    slots.Add(new FormationSlot("CB", 0.50, 0.73));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.73));
                    slots.Add(new FormationSlot("LM", 0.10, 0.50));
                    slots.Add(new FormationSlot("CM-L", 0.37, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.63, 0.50));
                    slots.Add(new FormationSlot("RM", 0.90, 0.50));
                    slots.Add(new FormationSlot("LW", 0.15, 0.20));
                    slots.Add(new FormationSlot("ST", 0.50, 0.16));
                    slots.Add(new FormationSlot("RW", 0.85, 0.20));
                    break;
                case "1-5-3-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    // The wing-backs stand at y 0.70, just ahead of the centre-backs at 0.73, so
                    // the back five is drawn as a shallow curve.
                    slots.Add(new FormationSlot("LWB", 0.06, 0.70));
                    slots.Add(new FormationSlot("CB-L", 0.27, 0.73));
                    slots.Add(new FormationSlot("CB", 0.50, 0.73));
                    slots.Add(new FormationSlot("CB-R", 0.73, 0.73));
                    slots.Add(new FormationSlot("RWB", 0.94, 0.70));
                    slots.Add(new FormationSlot("CM-L", 0.25, 0.50));
                    slots.Add(new FormationSlot("CM", 0.50, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.75, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.35, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.65, 0.20));
                    break;
                case "1-4-1-4-1":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("LB", 0.10, 0.74));
                    slots.Add(new FormationSlot("CB-L", 0.33, 0.74));
                    slots.Add(new FormationSlot("CB-R", 0.67, 0.74));
                    slots.Add(new FormationSlot("RB", 0.90, 0.74));
                    // The single DM at y 0.60 sits between the back four at 0.74 and the midfield
                    // four at 0.44.
                    slots.Add(new FormationSlot("DM", 0.50, 0.60));
                    slots.Add(new FormationSlot("LM", 0.10, 0.44));
                    slots.Add(new FormationSlot("CM-L", 0.35, 0.44));
                    slots.Add(new FormationSlot("CM-R", 0.65, 0.44));
                    slots.Add(new FormationSlot("RM", 0.90, 0.44));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;
                case "1-4-5-1":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("LB", 0.10, 0.74));
                    slots.Add(new FormationSlot("CB-L", 0.33, 0.74));
                    slots.Add(new FormationSlot("CB-R", 0.67, 0.74));
                    slots.Add(new FormationSlot("RB", 0.90, 0.74));
                    slots.Add(new FormationSlot("LM", 0.08, 0.50));
                    slots.Add(new FormationSlot("CM-L", 0.30, 0.50));
                    slots.Add(new FormationSlot("CM", 0.50, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.70, 0.50));
                    slots.Add(new FormationSlot("RM", 0.92, 0.50));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;

                // ── 7v7 ───────────────────────────────────────────────────────
                case "7v7: 3-2-1":
                    // Small-sided maps use the same y scale as the 11-a-side ones: the goalkeeper
                    // is at 0.90, the defence around 0.70 and the striker at 0.18.
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.70));
                    slots.Add(new FormationSlot("CB", 0.50, 0.70));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.70));
                    slots.Add(new FormationSlot("CM-L", 0.32, 0.45));
                    slots.Add(new FormationSlot("CM-R", 0.68, 0.45));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;
                case "7v7: 2-3-1":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.30, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.70, 0.72));
                    slots.Add(new FormationSlot("LM", 0.15, 0.48));
                    slots.Add(new FormationSlot("CM", 0.50, 0.48));
                    slots.Add(new FormationSlot("RM", 0.85, 0.48));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;
                case "7v7: 2-2-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.32, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.68, 0.72));
                    slots.Add(new FormationSlot("CM-L", 0.32, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.68, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.32, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.68, 0.20));
                    break;

                // ── 6v6 ───────────────────────────────────────────────────────
                case "6v6: 2-2-1":
                    // GK, two CBs, two CMs and one ST give 1+2+2+1 = 6 slots, matching the 6v6
                    // prefix.
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.30, 0.70));
                    slots.Add(new FormationSlot("CB-R", 0.70, 0.70));
                    slots.Add(new FormationSlot("CM-L", 0.30, 0.48));
                    slots.Add(new FormationSlot("CM-R", 0.70, 0.48));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;
                case "6v6: 3-1-1":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.70));
                    slots.Add(new FormationSlot("CB", 0.50, 0.70));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.70));
                    slots.Add(new FormationSlot("CM", 0.50, 0.48));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;

                // ── 8v8 ───────────────────────────────────────────────────────
                case "8v8: 3-3-1":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.72));
                    slots.Add(new FormationSlot("CB", 0.50, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.72));
                    slots.Add(new FormationSlot("CM-L", 0.22, 0.48));
                    slots.Add(new FormationSlot("CM", 0.50, 0.48));
                    slots.Add(new FormationSlot("CM-R", 0.78, 0.48));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;
                case "8v8: 2-3-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.30, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.70, 0.72));
                    slots.Add(new FormationSlot("LM", 0.15, 0.50));
                    slots.Add(new FormationSlot("CM", 0.50, 0.50));
                    slots.Add(new FormationSlot("RM", 0.85, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.32, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.68, 0.20));
                    break;

                // ── 9v9 ───────────────────────────────────────────────────────
                case "9v9: 3-3-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.73));
                    slots.Add(new FormationSlot("CB", 0.50, 0.73));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.73));
                    slots.Add(new FormationSlot("LM", 0.15, 0.50));
                    slots.Add(new FormationSlot("CM", 0.50, 0.50));
                    slots.Add(new FormationSlot("RM", 0.85, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.32, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.68, 0.20));
                    break;
                case "9v9: 4-2-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("LB", 0.10, 0.72));
                    slots.Add(new FormationSlot("CB-L", 0.35, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.65, 0.72));
                    slots.Add(new FormationSlot("RB", 0.90, 0.72));
                    slots.Add(new FormationSlot("CM-L", 0.32, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.68, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.32, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.68, 0.20));
                    break;

                // ── 6v6 extra ────────────────────────────────────────────────
                case "6v6: 1-3-1":
                    // One CB on the centre line plus three midfielders at x 0.20, 0.50 and 0.80
                    // gives 1+1+3+1 = 6 slots.
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB", 0.50, 0.70));
                    slots.Add(new FormationSlot("LM", 0.20, 0.48));
                    slots.Add(new FormationSlot("CM", 0.50, 0.48));
                    slots.Add(new FormationSlot("RM", 0.80, 0.48));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;
                case "6v6: 2-1-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.32, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.68, 0.72));
                    slots.Add(new FormationSlot("CM", 0.50, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.32, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.68, 0.20));
                    break;

                // ── 7v7 extra ────────────────────────────────────────────────
                case "7v7: 1-3-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB", 0.50, 0.72));
                    slots.Add(new FormationSlot("LM", 0.20, 0.50));
                    slots.Add(new FormationSlot("CM", 0.50, 0.50));
                    slots.Add(new FormationSlot("RM", 0.80, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.32, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.68, 0.20));
                    break;
                case "7v7: 3-1-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.70));
                    slots.Add(new FormationSlot("CB", 0.50, 0.70));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.70));
                    slots.Add(new FormationSlot("CM", 0.50, 0.48));
                    slots.Add(new FormationSlot("ST-L", 0.32, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.68, 0.20));
                    break;

                // ── 8v8 extra ────────────────────────────────────────────────
                case "8v8: 3-2-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.72));
                    slots.Add(new FormationSlot("CB", 0.50, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.72));
                    slots.Add(new FormationSlot("CM-L", 0.32, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.68, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.32, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.68, 0.20));
                    break;
                case "8v8: 2-4-1":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.32, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.68, 0.72));
                    slots.Add(new FormationSlot("LM", 0.10, 0.50));
                    slots.Add(new FormationSlot("CM-L", 0.35, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.65, 0.50));
                    slots.Add(new FormationSlot("RM", 0.90, 0.50));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;

                // ── 9v9 extra ────────────────────────────────────────────────
                case "9v9: 3-4-1":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.73));
                    slots.Add(new FormationSlot("CB", 0.50, 0.73));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.73));
                    slots.Add(new FormationSlot("LM", 0.10, 0.50));
                    slots.Add(new FormationSlot("CM-L", 0.37, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.63, 0.50));
                    slots.Add(new FormationSlot("RM", 0.90, 0.50));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;
                case "9v9: 2-4-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.32, 0.73));
                    slots.Add(new FormationSlot("CB-R", 0.68, 0.73));
                    slots.Add(new FormationSlot("LM", 0.10, 0.50));
                    slots.Add(new FormationSlot("CM-L", 0.37, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.63, 0.50));
                    slots.Add(new FormationSlot("RM", 0.90, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.32, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.68, 0.20));
                    break;

                // ── 10v10 ─────────────────────────────────────────────────────
                case "10v10: 4-3-2":
                    // GK plus 4+3+2 outfield slots gives 10, matching the 10v10 prefix.
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("LB", 0.10, 0.72));
                    slots.Add(new FormationSlot("CB-L", 0.35, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.65, 0.72));
                    slots.Add(new FormationSlot("RB", 0.90, 0.72));
                    slots.Add(new FormationSlot("CM-L", 0.22, 0.50));
                    slots.Add(new FormationSlot("CM", 0.50, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.78, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.35, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.65, 0.20));
                    break;
                case "10v10: 3-4-2":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.72));
                    slots.Add(new FormationSlot("CB", 0.50, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.72));
                    slots.Add(new FormationSlot("LM", 0.10, 0.50));
                    slots.Add(new FormationSlot("CM-L", 0.37, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.63, 0.50));
                    slots.Add(new FormationSlot("RM", 0.90, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.35, 0.20));
                    slots.Add(new FormationSlot("ST-R", 0.65, 0.20));
                    break;
                case "10v10: 4-4-1":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("LB", 0.10, 0.72));
                    slots.Add(new FormationSlot("CB-L", 0.35, 0.72));
                    slots.Add(new FormationSlot("CB-R", 0.65, 0.72));
                    slots.Add(new FormationSlot("RB", 0.90, 0.72));
                    slots.Add(new FormationSlot("LM", 0.10, 0.50));
                    slots.Add(new FormationSlot("CM-L", 0.37, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.63, 0.50));
                    slots.Add(new FormationSlot("RM", 0.90, 0.50));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    break;
                // The strikers spread to x 0.22 and 0.78, and the central ST at 0.18 stands just
                // ahead of them at 0.20. Together with the GK that makes 1+3+3+3 = 10 slots.
                case "10v10: 3-3-3":
                    slots.Add(new FormationSlot("GK", 0.50, 0.90));
                    slots.Add(new FormationSlot("CB-L", 0.22, 0.73));
                    slots.Add(new FormationSlot("CB", 0.50, 0.73));
                    slots.Add(new FormationSlot("CB-R", 0.78, 0.73));
                    slots.Add(new FormationSlot("CM-L", 0.22, 0.50));
                    slots.Add(new FormationSlot("CM", 0.50, 0.50));
                    slots.Add(new FormationSlot("CM-R", 0.78, 0.50));
                    slots.Add(new FormationSlot("ST-L", 0.22, 0.20));
                    slots.Add(new FormationSlot("ST", 0.50, 0.18));
                    slots.Add(new FormationSlot("ST-R", 0.78, 0.20));
                    break;
            }
            // Every case breaks after filling the list, so the count returned always equals the
            // formation's player total.
            return slots;
        }

        /// <summary>
        /// Creates the data root and a fixed set of subfolders beneath it. Existing folders and
        /// their contents are left untouched, so the method can run at every start-up.
        /// </summary>
        private void InitializeStorage()
        {
            // Each name becomes a direct child of dataPath.
            string[] folders = { "Players", "Matches", "Training", "Tests", "Settings", "Anthropometry", "Seasons" };
            // Directory.CreateDirectory also builds missing parent folders, so each child would
            // still be created even if the root were absent.
            if (!Directory.Exists(dataPath)) Directory.CreateDirectory(dataPath);
            foreach (var f in folders)
            {
                string path = System.IO.Path.Combine(dataPath, f);
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            }
        }

        // ── Match settings ─────────────────────────────────────────────────
        private void LoadMatchSettings()
        {
            // A single try covers the whole read. A missing, unreadable or malformed settings file
            // leaves _maxStartingPlayers, _isMultiSubs and the text boxes at the values they
            // already had, and no error is shown.
            try
            {
                string settingsFile = System.IO.Path.Combine(settingsPath, SETTINGS_FILE);
                if (File.Exists(settingsFile))
                {
                    string json = File.ReadAllText(settingsFile);
                    // Properties missing from the JSON keep MatchSettings' own defaults. A file
                    // holding the literal null deserializes to null, which the check below skips.
                    var saved = System.Text.Json.JsonSerializer.Deserialize<MatchSettings>(json);
                    if (saved != null)
                    {
                        _maxStartingPlayers = saved.MaxStartingPlayers;
                        _isMultiSubs = saved.IsMultiSubs;
                        // Each text box is written only if it exists. Without these checks, a null
                        // control would throw, and the catch would then skip every assignment
                        // after it.
                        if (txtCustomEvent1 != null) txtCustomEvent1.Text = saved.CustomEvent1;
                        if (txtCustomEvent2 != null) txtCustomEvent2.Text = saved.CustomEvent2;
                        if (txtCustomEvent3 != null) txtCustomEvent3.Text = saved.CustomEvent3;
                        if (txtCustomEvent4 != null) txtCustomEvent4.Text = saved.CustomEvent4;
                        if (txtCoachEmail != null) txtCoachEmail.Text = saved.CoachEmail;
                    }
                }
            }
            catch { }

            // Maps a stored squad size to its radio button; only sizes 6 through 11 have one.
            var countMap = new Dictionary<int, RadioButton>
            {
                { 6, rdo6 }, { 7, rdo7 }, { 8, rdo8 },
                { 9, rdo9 }, { 10, rdo10 }, { 11, rdo11 }
            };
            // A size outside 6–11, e.g. 0 or 12, checks rdo11 instead. _maxStartingPlayers itself
            // is not changed, and it is still passed unchanged to GetFormationsForCount below.
            if (countMap.TryGetValue(_maxStartingPlayers, out var rb))
                rb.IsChecked = true;
            else
                rdo11.IsChecked = true;

            // The handler is detached while the item source and selection change, so filling the
            // combo box does not run CmbMatchFormation_SelectionChanged. It is reattached only
            // after index 0 is set.
            cmbMatchFormation.SelectionChanged -= CmbMatchFormation_SelectionChanged;
            cmbMatchFormation.ItemsSource = GetFormationsForCount(_maxStartingPlayers);
            // Index 0 always selects the first formation offered for the count, whatever formation
            // was chosen before.
            cmbMatchFormation.SelectedIndex = 0;
            cmbMatchFormation.SelectionChanged += CmbMatchFormation_SelectionChanged;

            // The two buttons are set as opposites, so exactly one substitution mode is checked.
            rdoStandardSubs.IsChecked = !_isMultiSubs;
            rdoMultiSubs.IsChecked = _isMultiSubs;
        }

        private void SaveMatchSettings()
        {
            // Writes the current fields and text boxes back to the same file that
            // LoadMatchSettings reads. Any failure is ignored silently, with no message to the
            // user.
            try
            {
                // The ?? fallbacks apply only when a text box is null; an empty box saves an empty
                // string, not the placeholder. The coach e-mail is trimmed, so leading and
                // trailing spaces are never written to the file.
                var s = new MatchSettings
                {
                    MaxStartingPlayers = _maxStartingPlayers,
                    IsMultiSubs = _isMultiSubs,
                    CustomEvent1 = txtCustomEvent1?.Text ?? "Event 1",
                    CustomEvent2 = txtCustomEvent2?.Text ?? "Event 2",
                    CustomEvent3 = txtCustomEvent3?.Text ?? "Event 3",
                    CustomEvent4 = txtCustomEvent4?.Text ?? "Event 4",
                    CoachEmail = txtCoachEmail?.Text?.Trim() ?? string.Empty,
                };
                // The indented JSON replaces the whole file on each save.
                string json = System.Text.Json.JsonSerializer.Serialize(s, new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(System.IO.Path.Combine(settingsPath, SETTINGS_FILE), json);
            }
            catch { }
        }

        private void LoadPlayers()
        {
            // Clearing first makes this a full reload, so calling it twice does not duplicate the
            // roster.
            Players.Clear();
            // A missing folder leaves the roster empty rather than throwing.
            if (!Directory.Exists(playersPath)) return;
            // Only .json files are read. No sorting is applied, so the roster follows whatever
            // order the file system returns.
            foreach (var file in Directory.GetFiles(playersPath, "*.json"))
            {
                // Each file has its own try, so one corrupt or unreadable file is skipped and the
                // rest still load.
                try
                {
                    string json = File.ReadAllText(file);
                    var player = System.Text.Json.JsonSerializer.Deserialize<FootballBoardV1.Models.Player>(json);
                    if (player != null) Players.Add(player);
                }
                catch { }
            }
        }

        /// <summary>
        /// Writes one player as indented JSON to a file named from its Id. Saving the same player
        /// again overwrites that file instead of adding a new one, and two players sharing an Id
        /// would share one file. There is no try here, so I/O errors propagate to the calling
        /// handler.
        /// </summary>
        private void SavePlayerToFile(FootballBoardV1.Models.Player p)
        {
            string fileName = System.IO.Path.Combine(playersPath, $"{p.Id}.json");
            string json = System.Text.Json.JsonSerializer.Serialize(p, new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(fileName, json);
        }

        private void btnAddPlayer_Click(object sender, RoutedEventArgs e)
        {
            var window = new AddPlayerWindow { Owner = this };
            // ShowDialog returns bool?, so == true excludes both a cancelled dialog (false) and
            // null. The NewPlayer check also skips a confirmed dialog that produced no player.
            if (window.ShowDialog() == true && window.NewPlayer != null)
            {
                // The player is added to the in-memory roster first and then persisted under its
                // Id, so a later LoadPlayers finds it again.
                Players.Add(window.NewPlayer);
                SavePlayerToFile(window.NewPlayer);
            }
        }

        /// <summary>
        /// Fills the detail panel from the selected player, or hides the panel when nothing or a
        /// non-Player is selected. The event args are never read, so btnEditPlayer_Click can call
        /// this with null to refresh the panel.
        /// </summary>
        private void lstPlayers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstPlayers.SelectedItem is FootballBoardV1.Models.Player player)
            {
                brdPlayerDetails.Visibility = Visibility.Visible;
                txtDetFullName.Text = player.FullName;
                // A nickname is wrapped in double quotes. An empty or null nickname shows nothing
                // at all rather than an empty pair of quotes.
                txtDetNickname.Text = string.IsNullOrEmpty(player.Nickname) ? "" : "\"" + player.Nickname + "\"";
                txtDetNumber.Text = player.JerseyNumber.ToString();
                txtDetPosition.Text = player.FullPosition;
                txtDetStatus.Text = player.Status.ToString();
                // Healthy, Injured, Sick and Suspended each get their own brush, and any other
                // status value falls to the last, catch-all arm.
                txtDetStatus.Foreground = player.Status switch
                {
                    PlayerStatus.Healthy => new SolidColorBrush(Color.FromRgb(39, 174, 96)),
                    PlayerStatus.Injured => new SolidColorBrush(Color.FromRgb(231, 76, 60)),
                    PlayerStatus.Sick => new SolidColorBrush(Color.FromRgb(230, 126, 34)),
                    PlayerStatus.Suspended => new SolidColorBrush(Color.FromRgb(243, 156, 18)),
                    _ => new SolidColorBrush(Color.FromRgb(127, 140, 141))
                };

                // A non-empty PreferredFootLabel takes priority; otherwise the enum name of
                // PreferredFoot is shown.
                txtDetFoot.Text = !string.IsNullOrEmpty(player.PreferredFootLabel)
                    ? player.PreferredFootLabel
                    : player.PreferredFoot.ToString();

                // A DateOfBirth equal to default(DateTime) is treated as unset, so a dash is shown
                // instead of an Age computed from it.
                txtDetAge.Text = player.DateOfBirth != default ? $"{player.Age} yrs" : "—";
                // F0 rounds to a whole number, e.g. a height of 178.6 shows as 179 cm. Zero or
                // negative height and weight show a dash.
                txtDetHeight.Text = player.Height > 0 ? $"{player.Height:F0} cm" : "—";
                txtDetWeight.Text = player.Weight > 0 ? $"{player.Weight:F0} kg" : "—";
                // Shows a two-digit day, an abbreviated month name and a four-digit year; the
                // month name follows the current culture.
                txtDetPhysDate.Text = player.LastPhysicalUpdate != default
                    ? player.LastPhysicalUpdate.ToString("dd MMM yyyy")
                    : "—";

                // Empty or null contact fields show a dash rather than a blank.
                txtDetPhone.Text = string.IsNullOrEmpty(player.Phone) ? "—" : player.Phone;
                txtDetEmail.Text = string.IsNullOrEmpty(player.Email) ? "—" : player.Email;
                txtDetParent.Text = string.IsNullOrEmpty(player.ParentContact) ? "—" : player.ParentContact;
            }
            else
            {
                // Covers a cleared selection, e.g. right after the selected player is removed from
                // the roster.
                brdPlayerDetails.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The player is taken from SelectedItem, not from the clicked element, so whichever player
        /// is selected when the double-click arrives is the one opened.
        /// </summary>
        private void lstPlayers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstPlayers.SelectedItem is FootballBoardV1.Models.Player player)
            {
                // Matches and training sessions are reloaded from storage on every open, so the
                // profile reflects the stored files at that moment. Both full lists are handed to
                // the window together with the player.
                var allMatches = LoadAllMatches();
                var allTraining = LoadAllTrainingSessions();
                var profile = new PlayerProfileWindow(player, allMatches, allTraining)
                {
                    Owner = this
                };
                // ShowDialog blocks until the profile closes; nothing is saved or refreshed here
                // afterwards.
                profile.ShowDialog();
            }
        }

        private void btnEditPlayer_Click(object sender, RoutedEventArgs e)
        {
            // Without a Player selection, nothing happens.
            if (lstPlayers.SelectedItem is not FootballBoardV1.Models.Player selected) return;
            // The dialog receives the selected object itself; no copy is made here.
            var editWindow = new EditPlayerWindow(selected) { Owner = this };
            // Only a confirmed dialog saves, and the same object is then written to its Id file.
            if (editWindow.ShowDialog() == true)
            {
                SavePlayerToFile(selected);
                // Player raises no change notice, so the roster rows are refreshed to show the
                // new name and number. The selection has not changed, so SelectionChanged will not
                // fire on its own. Calling it directly with null args reloads the detail panel
                // from the edited object.
                lstPlayers.Items.Refresh();
                lstPlayers_SelectionChanged(lstPlayers, null);
            }
        }

        private void btnDeletePlayer_Click(object sender, RoutedEventArgs e)
        {
            if (lstPlayers.SelectedItem is FootballBoardV1.Models.Player selected)
            {
                // Nothing is removed unless the user answers Yes.
                if (MessageBox.Show($"Delete {selected.FullName}?", "Confirm", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // The path is built the same way SavePlayerToFile names its files, so the
                    // player's own file is found by Id.
                    string file = System.IO.Path.Combine(playersPath, $"{selected.Id}.json");
                    // The Exists check lets a player that was never written to disk be removed
                    // from the list without error. The file is deleted before the roster entry, so
                    // if File.Delete throws, the Remove below does not run and the player stays
                    // listed.
                    if (File.Exists(file)) File.Delete(file);
                    // Once both the file and the roster entry are gone, a later LoadPlayers will
                    // not bring the player back.
                    Players.Remove(selected);
                }
            }
        }
    }
}
