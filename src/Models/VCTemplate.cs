/*
 * A checklist template with its pages, checklist kind, signature requirement, vehicle type and
 * defect types. ChecklistEnum takes the implicit values 0 to 2.
 */
using System.Collections.Generic;

namespace DriverApp.Models
{
    public enum ChecklistEnum
    {
        VehicleCheck,
        AccidentReport,
        VehicleFaultReport
    }


    public class VCTemplate : BaseModel
    {
        public int VehicleType { get; set; }
        public bool SignatureRequired { get; set; }

        public List<VCPage> Pages { get; set; }
        public ChecklistEnum ChecklistType { get; set; }


        public List<BaseModel> DefectTypes { get; set; }

    }
}
