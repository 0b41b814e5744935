/*
 * A straight segment between two slider points that answers geometric queries: the nearest point
 * on it to a position, the distance to that point, snapping a position onto it, and which endpoint
 * lies opposite a given one. Awake precomputes the direction vector and a reciprocal from the
 * endpoints' transforms, so each later query needs only a dot product. The game object's active
 * state doubles as the Activated flag.
 */
using UnityEngine;

public class PuzzleSliderLine : MonoBehaviour
{
    public string ID;
    public PuzzleSliderPoint Point1;
    public PuzzleSliderPoint Point2;

    protected Sprite sprite;

    protected float invLength;
    protected float yDist;
    protected float xDist;

    protected Vector2 dirVector;

    public bool Activated
    {
        get
        {
            // activeInHierarchy is also false when a parent is inactive, so hiding a parent reads
            // as not activated.
            return gameObject.activeInHierarchy;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

    void Awake()
    {
        sprite = GetComponent<Sprite>();

        //precalc for easy distance calclulation
        float x1 = Point1.transform.position.x;
        float x2 = Point2.transform.position.x;
        float y1 = Point1.transform.position.y;
        float y2 = Point2.transform.position.y;

        dirVector = new Vector2(x2 - x1, y2 - y1);

        float length = dirVector.x * dirVector.x + dirVector.y * dirVector.y;
        // This is one over the squared length, which is what projection needs, since t = dot /
        // |d|²; coinciding endpoints make it infinite.
        invLength = 1.0f / length;
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void OnDrawGizmos()
    {
        if (Point1 != null && Point2 != null)
        {
            Gizmos.DrawLine(Point1.transform.position, Point2.transform.position);
        }
    }

    public float Distance(float x, float y)
    {
        return (ClosestPoint(x, y) - new Vector2(x, y)).magnitude;
    }

    public Vector2 ClosestPoint(float x, float y)
    {
        Vector2 dStart = new Vector2(x - Point1.Position.x, y - Point1.Position.y);

        float dot = dStart.x * dirVector.x + dStart.y * dirVector.y;
        // Projects the position onto the line and clamps it to the segment. For example, from
        // (0,0) to (4,0) with query (6,1): dot 24, invLength 1/16, t 1.5 is clamped to 1, giving
        // (4,0).
        float t = dot * invLength;
        t = Mathf.Clamp(t, 0, 1);

        return new Vector2(Point1.Position.x + dirVector.x * t, Point1.Position.y + dirVector.y * t);
    }

    public void ClampToLine(ref float x, ref float y)
    {
        Vector2 closest = ClosestPoint(x, y);
        x = closest.x;
        y = closest.y;
    }

    public PuzzleSliderPoint OtherPoint(PuzzleSliderPoint start)
    {
        // Any argument other than Point1, including one not on this line, yields Point1.
        return start == Point1 ? Point2 : Point1;
    }

    public float DistanceToOtherEnd(float x, float y, PuzzleSliderPoint start)
    {
        PuzzleSliderPoint p = OtherPoint(start);
        return p.Distance(x, y);
    }
}
