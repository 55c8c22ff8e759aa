/// <summary>
/// Progress of the file loaded from outside the build. Every asset of this build loads from
/// Resources, through ModelResourceLoader, so it never has a file in flight.
/// </summary>
public class ExternalFileLoader
{
	private static ExternalFileLoader instance;

	public static ExternalFileLoader Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ExternalFileLoader();
			}
			return instance;
		}
	}

	public bool isLoading { get; private set; }

	/// <summary>
	/// Progress of the file in flight, 0 to 1.
	/// </summary>
	public float currentFileProgress { get; private set; }
}
