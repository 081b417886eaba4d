/*
 * Places SideObject one anchor span to the left or right of this object, depending on where the
 * stage view's corner anchors sit relative to anchorL and anchorR. Start caches those anchors and
 * the span, and Update repositions SideObject each frame while the conditions hold.
 */
using UnityEngine;

public class ReflectionCameraFollow : MonoBehaviour {

    public Transform anchorL;
    public Transform anchorR;
            
    private Transform stageRight;
    private Transform stageLeft;
    
    public Transform SideObject;
    public Transform Limit;

    private float offset;

    void Start()
    {
        StageReferences stgRef = Camera.main.GetComponent<StageReferences>();
        stageRight = stgRef.anchor_upperRight.transform;
        stageLeft = stgRef.anchor_lowerLeft.transform;

        // Full 3D distance between the anchors, applied only along x.
        offset = Vector3.Distance(anchorL.position, anchorR.position);
    }

    void Update()
    {
        // Acts only while anchorR is left of Limit and the anchor span overlaps the view. If
        // anchorL is inside the view, the object goes to the left; otherwise, if anchorR is
        // inside, it goes to the right. For example, with the view at 0..320 and anchors at 100
        // and 400, anchorL > 0, so SideObject goes left.
        if(anchorR.position.x < Limit.position.x)
        {
            if(anchorL.position.x < stageRight.position.x)
            {
                if(anchorR.position.x > stageLeft.position.x)
                {
                    if (anchorL.position.x > stageLeft.position.x)
                    {
                        SideObject.transform.position = transform.position - (Vector3.right * offset);
                    } else if (anchorR.position.x < stageRight.position.x)
                    {
                        SideObject.transform.position = transform.position + (Vector3.right * offset);
                    }
                }
            }
        }
    }
}
