/*
 * Holds a device description as a tree: the device has bit sizes, string attributes and modules,
 * and each module has a mapping start and a list of instances giving code, count and bits used.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
  using System;
  using System.Collections.Generic;


  internal class LocalIOENIPDeviceInfo
  {
    public string Name { get; internal set; }
    public int SerialNumber { get; internal set; }
    public UInt32 InputBitSize { get; internal set; }
    public UInt32 OutputBitSize { get; internal set; }

    /// <summary>
    /// Attributes and Modules are created along with each object, so they start empty rather than
    /// null.
    /// </summary>
    public Dictionary<string, string> Attributes = new Dictionary<string, string>();
    public List<ModuleData> Modules = new List<ModuleData>();
  }
  internal class ModuleData
  {
    public List<InstanceData> Instances = new List<InstanceData>();
    public UInt32 DeviceMappingStart { get; internal set; }
  }
  internal class InstanceData
  {
    public InstanceCode Code;
    public UInt32 Count;
    public UInt32 NumberOfBitsUsed;
  }
}
