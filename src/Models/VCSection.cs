/*
 * A named template section that holds its questions, starting with an empty list.
 */
using System.Collections.Generic;

namespace DriverApp.Models
{
    public class VCSection : BaseModel
    {
        public VCSection()
        {
            Questions = new List<VCQuestion>();
        }
        public List<VCQuestion> Questions { get; set; }
    }
}
