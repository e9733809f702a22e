/*
 * Holds plain data for a drawn drill: a DrillBoard keeps lists of placed elements, arrows and
 * coloured zones. Each of these is a set of settable properties with no behaviour, so it can be
 * built or filled property by property.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FootballBoardV1
{
    public class DrillZone
    {
        public ZoneShape Shape { get; set; }
       
        public double X { get; set; }
        public double Y { get; set; }
        public double W { get; set; }
        public double H { get; set; }
      
        /// <summary>
        /// Zones created without a colour get this hex string.
        /// </summary>
        public string Color { get; set; } = "#4488FF";
    }

    public class DrillArrow
    {
        public ArrowType Type { get; set; }
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public double CtrlX { get; set; }
        public double CtrlY { get; set; }
    }

    public class DrillElement
    {
        public DrillElementType Type { get; set; }
        public string Label { get; set; } = string.Empty;
        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// Defaults to 2 for every element, whatever its Type.
        /// </summary>
        public int GoalSize { get; set; } = 2;
        
    }

    public class DrillBoard
    {
        /// <summary>
        /// The lists start empty rather than null, so items can be added to a new board straight
        /// away.
        /// </summary>
        public List<DrillElement> Elements { get; set; } = new List<DrillElement>();
        public List<DrillArrow> Arrows { get; set; } = new List<DrillArrow>();
        public List<DrillZone> Zones { get; set; } = new List<DrillZone>();
    }
}
