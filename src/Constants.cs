/*
 * Declares shared enums and delegate types for the checklist UI: callbacks for defect pages, radio
 * and switch controls, photo capture and photo requests, success flags and added signatures, plus
 * checklist, photo-level and padding modes.
 */
using DriverApp.Models;
using System.Net.Http.Headers;

namespace DriverApp
{
    public enum ChecklistMode { Default, Photo, Signature }
    public delegate void DefectPageHandler(string Defect, bool Cancelled);
    public delegate void CheckedHandler(VCRadio Sender, int Value, bool IsChecked);
    public delegate void SwitchToggledHandler(VCSwitch Sender, int Value, bool IsToggled);

    public delegate void PhotoTakenHandler(bool Cancelled, byte[] Content);
    public delegate void PhotoRequiredHandler(VCAnswer Answer, DefectModel Defect);

    public delegate void SuccessEventHandler(bool Success);

    public delegate void SignatureAddedHandler(SignatureModel Signature);

    /// <summary>
    /// The values are powers of two (1, 2, 4), so they can be combined as bit flags; for example
    /// Green | Red gives 5.
    /// </summary>
    public enum PhotoLevelsEnum { GreenPhoto = 1, AmberPhoto = 2, RedPhoto = 4 }
    public enum HasPaddingEnum { None, Left, Full }

}
