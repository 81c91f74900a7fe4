/// <summary>
/// The level button of the world grid screen (on each level slot's "Button" child); it behaves as
/// LevelButton.
/// </summary>
public class LevelButton2 : LevelButton
{
}
