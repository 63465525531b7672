/*
 * Hook a window implements, to run before user data is saved.
 */
namespace CalUI
{
    public interface IWindowUIServices
    {
        void OnBeforeSavingUserData();
    }
}
