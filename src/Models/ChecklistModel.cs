/*
 * Holds one checklist run against a template and steps a page cursor through it. StartCheck puts
 * the cursor on the first page and adds one blank answer per template question. NextPage,
 * PreviousPage and LastPage move the page index, which ActivePage and IsLastPage read. Complete
 * stamps the finish time, user and location and drops the template. GetPhotoUploads then moves
 * photo data out of answers, defects and general photos into separate upload items keyed by new
 * GUIDs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DriverApp.Models
{
    public class ChecklistModel : BaseModel
    {
        public event EventHandler ChecklistComplete;

        public ChecklistModel()
        {
            Answers = new List<VCAnswer>();
            GeneralPhotos = new List<GeneralPhotoModel>();
        }

        /// <summary>
        /// Any positive ID makes the checklist read-only; a newly constructed checklist has ID 0
        /// and so is editable.
        /// </summary>
        public bool IsReadOnly => ID > 0;
        public ChecklistEnum ChecklistType { get; set; }


        public DateTime StartedAt { get; set; }
        public DateTime CheckedAt { get; set; }
        public VCTemplate Template { get; set; }
        public int TemplateID { get; set; }

        public int Vehicle { get; set; }
        public string VehicleName { get; set; }
        public int User { get; set; }
        public int Account { get; set; }
        public List<VCAnswer> Answers { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// This property and the next four hold transient photo-capture state; JsonIgnore keeps
        /// them out of the serialized checklist.
        /// </summary>
        [JsonIgnore]
        public GeneralPhotoModel PhotoGeneral { get; set; }
        [JsonIgnore]
        public VCQuestion PhotoQuestion { get; set; }
        [JsonIgnore]
        public VCAnswer PhotoAnswer { get; set; }
        [JsonIgnore]
        public DefectModel PhotoDefect { get; set; }
        [JsonIgnore]
        public byte[] GeneralPhoto { get; set; } = null;
        public SignatureModel Signature { get; set; }

        public List<GeneralPhotoModel> GeneralPhotos { get; set; }

        #region Calculated Properties
        /// <summary>
        /// Returns null before StartCheck (index -1) and once NextPage has moved past the end; with
        /// 3 pages, index 3 gives null. It reads Template, so it needs a non-null Template.
        /// </summary>
        [JsonIgnore]
        public VCPage ActivePage
        {
            get
            {
                if ((mPageIndex >= 0) && (Template.Pages.Count > mPageIndex))
                    return Template.Pages[mPageIndex];
                return null;
            }
        }

        /// <summary>
        /// A 1-based page counter that StartCheck, NextPage and PreviousPage keep in step with
        /// PageIndex; LastPage moves only PageIndex.
        /// </summary>
        [JsonIgnore]
        public int Index => mIndex;

        [JsonIgnore]
        public int PageIndex => mPageIndex;

        [JsonIgnore]
        public int QuestionIndex => mQuestionIndex;


        #endregion

        int mIndex;
        /// <summary>
        /// -1 means not started, so ActivePage stays null until StartCheck sets both indexes to 0.
        /// </summary>
        int mPageIndex = -1;
        int mQuestionIndex = -1;

        /// <summary>
        /// Answers are added, never cleared, so each call adds one more answer per question in
        /// page, section and question order. The result is always true; a null Template stops the
        /// setup inside the try after the cursor is already at page 0.
        /// </summary>
        public bool StartCheck()
        {
            try
            {
                mIndex = 1;
                mPageIndex = 0;
                mQuestionIndex = 0;
                StartedAt = DateTime.Now;
                if (Template.Pages.Count > 0)
                {
                    foreach (var p in Template.Pages)
                        foreach (var s in p.Sections)
                            foreach (var q in s.Questions)
                            {
                                var a = new VCAnswer();
                                a.Question = q.ID;
                                Answers.Add(a);
                                // A question that asks for a default defect photo but has none
                                // gets App.DefaultVan as its base64 value, which the setter
                                // decodes into DefectPhoto.
                                if ((q.DefaultDefectPhoto) && (q.DefectPhoto == null))
                                {
                                    q.DefectPhotoBase64 = App.DefaultVan;
                                }
                            }
                }
            }
            catch (Exception Ex)
            {

            }
            return true;
        }

        /// <summary>
        /// Steps back and resets the question index to 0. It returns false once the index drops
        /// below 0; from page 0 the index becomes -1 and ActivePage becomes null.
        /// </summary>
        public bool PreviousPage()
        {
            try
            {
                mIndex--;
                mPageIndex--;
                mQuestionIndex = 0;
            }
            catch (Exception Ex)
            {
            }
            return (mPageIndex >= 0);
        }

        /// <summary>
        /// The counters go up before the check, so on the last page this moves one past the end and
        /// returns false without rolling back; with 3 pages, going from index 2 gives 3 and false.
        /// </summary>
        public bool NextPage()
        {
            try
            {
                mIndex++;
                mPageIndex++;
                if (mPageIndex >= Template.Pages.Count)
                {
                    return false;
                }
                return true;
            }
            catch (Exception Ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Jumps to the final page without changing Index or QuestionIndex; with no pages the index
        /// becomes -1.
        /// </summary>
        public bool LastPage()
        {
            mPageIndex = Template.Pages.Count - 1;
            return true;
        }

        /// <summary>
        /// Reads Template, which Complete sets to null, so this is only usable before Complete.
        /// </summary>
        [JsonIgnore]
        public bool IsLastPage => mPageIndex == Template.Pages.Count - 1;

        /// <summary>
        /// Records the local finish time and the active login's ID. It copies coordinates only when
        /// location use is allowed, a location exists and it is not (0, 0). It then clears
        /// Template, so ActivePage, IsLastPage and LastPage can no longer be used.
        /// </summary>
        public void Complete()
        {
            try
            {
                CheckedAt = DateTime.Now;
                User = App.Api.ActiveLogin.ID;


                if (App.LocationAllowed)
                    if (App.CurrentLocation != null)
                        if (App.CurrentLocation.ValidCoordinates)
                        {
                            Latitude = App.CurrentLocation.Latitude;
                            Longitude = App.CurrentLocation.Longitude;

                        }

                Template = null;
            }
            catch (Exception Ex)
            {

            }
        }

        /// <summary>
        /// Each photo gets a fresh GUID, stored on its source object and copied into its upload
        /// item, which links the two. The source's base64 is then cleared; for answers that setter
        /// also clears Photo, so a second call finds no answer photos to upload.
        /// </summary>
        public List<GeneralPhotoModel> GetPhotoUploads()
        {
            var result = new List<GeneralPhotoModel>();
            try
            {
                foreach (var x in Answers)
                {
                    if (x.Photo != null)
                    {
                        x.PhotoGuid = Guid.NewGuid().ToString();
                        // Only answer photos are marked IsPhotoAnswer; defect and general photos
                        // keep the default.
                        result.Add(new GeneralPhotoModel() { PhotoGuid = x.PhotoGuid, PhotoBase64 = x.PhotoBase64, IsPhotoAnswer = true });
                        x.PhotoBase64 = null;
                    }
                    if (x.Defects != null)
                    {
                        foreach (var y in x.Defects)
                        {
                            if (y.Photo != null)
                            {
                                y.PhotoGuid = Guid.NewGuid().ToString();
                                result.Add(new GeneralPhotoModel() { PhotoGuid = y.PhotoGuid, PhotoBase64 = y.PhotoBase64 });
                                y.PhotoBase64 = null;
                            }
                        }
                        // The defects are serialized into Response only after their photos are
                        // moved out, so the string is built from the stripped defects.
                        x.Response = App.Api.SerializeContent(x.Defects);


                    }
                }

                foreach (var x in GeneralPhotos)
                {
                    if (x.Photo != null)
                    {
                        x.PhotoGuid = Guid.NewGuid().ToString();
                        result.Add(new GeneralPhotoModel() { PhotoGuid = x.PhotoGuid, PhotoBase64 = x.PhotoBase64 });
                    }
                    // Unlike the answer loop, this clears PhotoBase64 on every general photo,
                    // whether or not it had a photo.
                    x.PhotoBase64 = null;
                }
            }
            catch (Exception Ex)
            {

            }
            // If an exception happens part way, the uploads gathered up to that point are still
            // returned.
            return result;
        }

    }
}
