#region Using directives

#endregion

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>Enumeration that represents all different kind of data type
    /// InstanceCode = 0 (internal use)
    /// DiscreteInputPoint = 8
    /// DiscreteOutputPoint = 9
    /// AnalogInputPoint = 10
    /// AnalogOutputPoint = 11
    /// </summary>
    internal enum InstanceCode
    {
        NotDefined = 0,
        DiscreteInputPoint = 8,
        DiscreteOutputPoint = 9,
        AnalogInputPoint = 10,
        AnalogOutputPoint = 11,
    };
}
