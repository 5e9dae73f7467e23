/*
 * Defines a template question: its answer type, options, photo rules and an optional default
 * defect photo. The defect photo is kept as bytes but carried in JSON as DefectPhotoBase64, which
 * ChecklistModel.StartCheck fills for questions marked DefaultDefectPhoto.
 */
using System;
using System.Collections.Generic;

namespace DriverApp.Models
{
    /// <summary>
    /// The explicit values start at 1, so the default value 0 matches no named question type.
    /// </summary>
    public enum QuestionTypeEnum
    {
        YesNo = 1,
        YesNoOther = 2,
        Text = 3,
        Number = 4,
        Image = 5,
        Levels = 6,
        Date = 7,
        Time = 8,
        TextArea = 9,
        Percentage = 10,
        Slidy = 11
    }

    public enum OptionsListEnum
    {
        MultiSelect = 1,
        Horizontal = 2
    }

    public class VCQuestion : BaseModel
    {
        public QuestionTypeEnum QuestionType { get; set; }
        public bool PageBreak { get; set; }
        public bool PhotoRequired { get; set; }
        public int PhotoCriteria { get; set; }
        public object PhotoCriteriaValue { get; set; }
        public List<BaseModel> Options { get; set; }

        public int OptionList { get; set; }

        public bool DefaultDefectPhoto { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public byte[] DefectPhoto { get; set; }

        public string DefectPhotoBase64
        {
            get
            {
                if (DefectPhoto != null)
                    return Convert.ToBase64String(DefectPhoto);
                return null;
            }
            set
            {
                // Null clears DefectPhoto; any other string must be valid base64, or
                // Convert.FromBase64String throws.
                if (value == null)
                {
                    DefectPhoto = null;
                    return;
                }
                DefectPhoto = Convert.FromBase64String(value);
            }
        }
    }
}
