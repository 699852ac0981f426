/*
 * Declares an embedded interop enum that type equivalence identifies by the scope GUID and name
 * given in TypeIdentifier, so its values must keep the library's numbering.
 */
namespace CalroZo
{
  using System.Runtime.InteropServices;
  using System.Runtime.CompilerServices;
  
  
  [TypeIdentifier("d78ed9de-3165-4b2b-b91c-cbbffdcd8f2e", "CalroZo.CGPITypes")]
  public enum CGPITypes
  {
    
    GPIT_OutputBool = 0,
    
    GPIT_InputBool = 1,
    
    GPIT_OutputHandle = 2,
    
    GPIT_InputHandle = 3,
    
    GPIT_Sensor = 4,
    
    GPIT_SynchroByOr = 5,
    
    GPIT_SynchroByAnd = 6,
    
    GPIT_SynchroByExcl = 7,
    
    GPIT_InputWheel = 8,
    
    GPIT_OutputText = 9,
    
    GPIT_OutputCommand = 10,
    
    GPIT_InputCommand = 11,
    
    GPIT_AutoDetect = 12,
    
    /// <summary>
    /// Its value 13 equals the count of the members above it, numbered 0 through 12, so it is a
    /// count rather than a type.
    /// </summary>
    GPIT_TotalTypes = 13,
  }
}
