/*
 * Lets a caller make an implementer refresh its current pattern.
 */
using Cal.CalIO;

namespace CalUI
{
    public interface IForciblePattern
    {
        void UpdatePattern();
    }
}
