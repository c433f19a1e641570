/*
 * Declares one parameterless background-load operation for implementing types.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    public interface ITpsViewIoBackgroundLoading
    {
        void BackgroundLoad();
    }
}
