/*
 * Pairs a configuration parameter description with an original value fixed at construction and a
 * current value that can be overwritten through Value.
 */
using DRAVEVIO.Robotics.Dcl.Cfg;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Being a struct, it is copied on assignment, so setting Value on a copy leaves the stored
  /// instance unchanged.
  /// </summary>
  internal struct CfgParameterInfoEx
  {
    public CfgParameterInfo CfgParameterInfo;
    string _value;
    string _orgValue;
    public CfgParameterInfoEx(CfgParameterInfo attrInfo, string orgValue, string curValue)
    {
      CfgParameterInfo = attrInfo;
      _orgValue = orgValue;
      _value = curValue;
    }
    public string Value
    {
      set
      {
        _value = value;
      }
      get
      {
        return _value;
      }
    }
    public string OrginalValue
    {
      get
      {
        return _orgValue;
      }
    }
  }
}
