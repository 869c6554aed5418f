/*
 * Sort direction: Acs is low to high (0) and Desc is high to low (1).
 */
using System.ComponentModel;
using QUABERIX.Component.Alpha.Common;
using System.Xml.Serialization;

namespace QUABERIX.Component.Alpha.Common.Enums
{
  public  enum SortType
  {
      [Description("从低到高")]
      Acs,
      [Description("从高到低")]
      Desc
  }
}
