namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Filter on virtual signals; Unknown means none is set.
    /// </summary>
    internal enum VirtualFilter
    {
        Unknown = 0
    }
}
