// Stand-in for the host (Revit API 2021): the enumerations the plug-in uses.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates a few of the host's enumerations with only the members the plug-in reads, while the
    /// real Revit enumerations have far more members, so these short lists show nothing about which
    /// values exist in the host.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_ProjectInformation = -2003101,
        OST_Walls = -2000011,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Ceilings = -2000038,
        OST_Doors = -2000023,
        OST_Windows = -2000014,
        OST_Rooms = -2000160,
        OST_MEPSpaces = -2003600,
        OST_StructuralFoundation = -2001300,
        OST_Levels = -2000240,
        OST_GenericModel = -2000151,
        OST_MechanicalEquipment = -2001140,
        OST_Lines = -2000051,
        OST_Parts = -2000269,
        OST_ReferencePlane = -2000083,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ROOM_AREA = -1006902,
        ROOM_HEIGHT = -1007000,
        ROOM_VOLUME = -1006903,
        ROOM_LOWER_OFFSET = -1007003,
        ROOM_AREA_PER_PERSON_PARAM = -1012803,
        ROOM_COOL_LOAD = -1012807,
        ROOM_HEAT_LOAD = -1012808,
        ROOM_SUPPLY_AIR_FLOW_PARAM = -1012809,
        ROOM_NUMBER = -1006901,
        ROOM_NAME = -1006900,
        FLOOR_HEIGHTABOVELEVEL_PARAM = -1001530,
        LEVEL_ELEV = -1007200,
        ALL_MODEL_MARK = -1001203,
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_DATA = -5000100,
        PG_TEXT = -5000212,
        PG_ELECTRICAL = -5000110,
        PG_ENERGY_ANALYSIS = -5000152,
        PG_CONSTRAINTS = -5000000,
        PG_IDENTITY_DATA = -5000002,
    }

    public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }

    public enum ParameterType
    {
        Invalid = 0, Text = 1, Integer = 2, Number = 3, Length = 4, Area = 5, Volume = 6, Angle = 7,
        YesNo = 10, HVACTemperature = 110, HVACPower = 104, HVACAirflow = 106, HVACPowerDensity = 109,
        ElectricalPower = 140, Energy = 150,
    }

    public enum UnitType
    {
        UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Area = 1, UT_Volume = 2, UT_Angle = 3,
        UT_Number = 4, UT_HVAC_Temperature = 40, UT_HVAC_Power = 41, UT_HVAC_Airflow = 46,
    }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2,
        DUT_CUSTOM = -1,
        DUT_METERS = 0,
        DUT_CENTIMETERS = 1,
        DUT_MILLIMETERS = 2,
        DUT_DECIMAL_FEET = 3,
        DUT_SQUARE_FEET = 12,
        DUT_SQUARE_METERS = 14,
        DUT_CUBIC_FEET = 18,
        DUT_CUBIC_METERS = 20,
        DUT_DECIMAL_DEGREES = 23,
        DUT_DEGREES_AND_MINUTES = 24,
        DUT_GENERAL = 25,
        DUT_FIXED = 26,
        DUT_CELSIUS = 55,
        DUT_KELVIN = 57,
        DUT_WATTS = 58,
        DUT_KILOWATTS = 59,
        DUT_WATTS_PER_SQUARE_METER = 70,
        DUT_CUBIC_METERS_PER_HOUR = 87,
        DUT_LITERS_PER_SECOND_SQUARE_METER = 120,
        DUT_KILOWATT_HOURS = 200,
    }

    public enum WallKind { Unknown = -1, Basic = 0, Curtain = 1, Stacked = 2 }
}
