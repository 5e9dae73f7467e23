/*
 * Declares one camera operation, TakePhoto, which gives no value back to its caller.
 */
namespace DriverApp
{
    public interface ICameraAccess
    {
        void TakePhoto();


    }
}
