/// <summary>
/// The vehicle classes of models and routes, and their parsing from text.
/// </summary>
public class VehicleEnum
{
	/// <summary>
	/// NONE is the zero value: a model that is no vehicle, or a ground vehicle with no class of
	/// its own. Helicopters and planes fly; trains measure their distance along the track.
	/// </summary>
	public enum VEHICLE_CLASS { NONE, CAR, BOAT, TRAIN, HELICOPTER, PLANE }

	/// <summary>
	/// Matching ignores letter case; an empty, unknown or null string gives NONE.
	/// </summary>
	public static VEHICLE_CLASS ParseVehicleClass(string vehicleClass)
	{
		switch (vehicleClass == null ? string.Empty : vehicleClass.ToUpperInvariant())
		{
			case "CAR": return VEHICLE_CLASS.CAR;
			case "BOAT": return VEHICLE_CLASS.BOAT;
			case "TRAIN": return VEHICLE_CLASS.TRAIN;
			case "HELICOPTER": return VEHICLE_CLASS.HELICOPTER;
			case "PLANE": return VEHICLE_CLASS.PLANE;
			default: return VEHICLE_CLASS.NONE;
		}
	}
}
