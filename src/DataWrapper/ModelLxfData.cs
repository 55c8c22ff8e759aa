namespace DataWrapper
{
	/// <summary>
	/// A model's layout in LXFML, the brick layout format read by ModelFactory.LoadLxfml.
	/// </summary>
	public class ModelLxfData
	{
		public string rawLxfmlText { get; set; }
	}
}
