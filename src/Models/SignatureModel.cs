/*
 * A drawn signature stored as separate strokes, each a list of DefectLocation points, plus an
 * orientation flag. Both constructors start with empty lists.
 */
using System.Collections.Generic;

namespace DriverApp.Models
{
    public class SignatureModel
    {
        public SignatureModel()
        {
            Lines = new List<PointList>();
        }

        public List<PointList> Lines { get; set; }
        public bool IsHorizontal { get; set; } = false;
    }

    public class PointList
    {
        public PointList()
        {
            Points = new List<DefectLocation>();
        }
        public List<DefectLocation> Points { get; set; }
    }
}
