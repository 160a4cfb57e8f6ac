/*
 * Draws a dungeon layout as a grid of UI tiles for debugging. FillGrid must run first: it removes
 * earlier tiles and creates one copy of the template for each cell, kept in an array indexed [y,
 * x]. UpdateGrid labels and colours those tiles and shows their doors from room data.
 * ColorGridTile and NameGridTile change a single tile. All three index the array that FillGrid
 * built, so they need it to have run with a size that covers the positions they use.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Visualized the generated dungeon on the screen.
/// Only for Debug purposes.
/// </summary>
public class DrawGenerationDebug : MonoBehaviour
{
	[SerializeField]
	private GridLayoutGroup gridLayout;
	[SerializeField]
	private DrawGenerationDebugData dataTemplate;
	private DrawGenerationDebugData[,] data;
	private IntVector2 gridSize;

	public void FillGrid(IntVector2 _gridSize)
	{
		if(gridLayout.transform.childCount > 0)
		{
			var getAllChildren = gridLayout.GetComponentsInChildren<RectTransform>();
			for(int i = 0; i < getAllChildren.Length; i++)
			{
				// Skips this component's own object, so the debug view is not destroyed when it is
				// part of the collected hierarchy.
				if(getAllChildren[i].gameObject != gameObject)
				{
					Destroy(getAllChildren[i].gameObject);
				}
			}
		}

		// Rows come first: a size of x 3, y 2 gives 2 rows of 3 tiles. Setting constraintCount to
		// x wraps the layout after each row when it uses a fixed column count.
		data = new DrawGenerationDebugData[_gridSize.y, _gridSize.x];
		gridLayout.constraintCount = _gridSize.x;
		gridSize = _gridSize;

		for(int y = 0; y < _gridSize.y; y++)
		{
			for(int x = 0; x < _gridSize.x; x++)
			{
				// Tiles are created row by row, the order in which the layout places children, so
				// child order matches the [y, x] indices.
				data[y, x] = Instantiate(dataTemplate, gridLayout.transform);
				data[y, x].gameObject.SetActive(true);
				data[y, x].text.text = string.Format("x:{0} y:{1}", x, y);
			}
		}
	}

	public void UpdateGrid(RoomData[,] roomData)
	{
		// Loops over the size saved by FillGrid, not over roomData's own bounds, so roomData must
		// be at least that large in both dimensions.
		for(int y = 0; y < gridSize.y; y++)
		{
			for(int x = 0; x < gridSize.x; x++)
			{
				// Empty rooms keep their current label. Any other type replaces it with the type
				// name.
				if(roomData[y, x].roomType != RoomType.Empty)
				{
					data[y, x].text.text = roomData[y, x].roomType.ToString();
				}

				// Pairs door flag i with door image i, for four of each.
				for(int i = 0; i < 4; i++)
				{
					data[y, x].doorImages[i].gameObject.SetActive(roomData[y, x].doors[i]);
				}

				// Sets the colors based on the RoomTypes.
				switch(roomData[y, x].roomType)
				{
					// Room types with no case here keep the colour they had.
					case RoomType.Empty:
						data[y, x].image.color = Color.white;
						break;

					case RoomType.Start:
						data[y, x].image.color = Color.green;
						break;

					case RoomType.Battle:
						data[y, x].image.color = Color.red;
						break;

					case RoomType.Treasure:
						data[y, x].image.color = Color.yellow;
						break;

					case RoomType.Boss:
						data[y, x].image.color = Color.grey;
						break;

					case RoomType.Gauntlet:
						data[y, x].image.color = Color.cyan;
						break;

					case RoomType.Secret:
						data[y, x].image.color = Color.magenta;
						break;

					case RoomType.Shop:
						data[y, x].image.color = Color.blue;
						break;
				}
			}
		}
	}

	/// <summary>
	/// Like the array, the location uses y for the row and x for the column.
	/// </summary>
	public void ColorGridTile(Color _color, IntVector2 _location)
	{
		data[_location.y, _location.x].image.color = _color;
	}

	public void NameGridTile(string _text, IntVector2 _location)
	{
		data[_location.y, _location.x].text.text = _text;
	}
}
