/*
 * One page of a checklist template, made of sections; GetQuestion searches the sections in order
 * and returns the first question with the given ID, or null.
 */
using System.Collections.Generic;

namespace DriverApp.Models
{
    public class VCPage
    {
        public VCPage()
        {
            Sections = new List<VCSection>();
        }
        public List<VCSection> Sections { get; set; }

        public VCQuestion GetQuestion(int Q)
        {
            foreach (var s in Sections)
                foreach (var q in s.Questions)
                    if (q.ID == Q)
                        return q;
            return null;
        }


    }
}
