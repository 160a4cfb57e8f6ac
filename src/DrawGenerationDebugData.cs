using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Class that holds grid data that will be generated from DrawGenerationDebug class.
/// </summary>
public class DrawGenerationDebugData : MonoBehaviour
{
	public Image image;
	public Text text;
	/// <summary>
	/// Indexed like RoomData.doors; UpdateGrid reads four.
	/// </summary>
	public Image[] doorImages;
}
