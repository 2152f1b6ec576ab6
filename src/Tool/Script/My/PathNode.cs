/*
 * A path node component that holds serialized Last and Next links to neighbouring nodes, an arrow
 * object and a text mesh. GetPos returns its position in 2D.
 */
using UnityEngine;


public class PathNode : MonoBehaviour
{
	public GameObject arrow;
	public TextMesh text;

	[SerializeField]
	private PathNode last;
	[SerializeField]
	private PathNode next;

	public bool canControl = true;


	public PathNode Last
	{
		get
		{
			return last;
		}
		set
		{
			last = value;
		}
	}
	public PathNode Next
	{
		get
		{
			return next;
		}
		set
		{
			next = value;
		}
	}
	private void Awake()
	{

	}

	public Vector2 GetPos()
	{
		return (Vector2)transform.position;
	}


	public static PathNode Create(Vector2 pos)
	{
		// The node is obtained from the "Tool/PathNode" resource through OBJ.Create.
		return OBJ.Create("Tool/PathNode").GetComponent<PathNode>();
	}
}
