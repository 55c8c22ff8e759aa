/// <summary>
/// The script on a scene's root GameObject that the scene's mediator drives.
/// </summary>
public interface ISceneRoot
{
	void InitializeScene();

	void SetData(object data);
}
