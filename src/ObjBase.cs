/*
 * On start, sets z to one tenth of y, so depth follows height.
 */
using UnityEngine;
public class ObjBase : MonoBehaviour {
    public virtual void Start() {
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y * 0.1f);
    }
}
