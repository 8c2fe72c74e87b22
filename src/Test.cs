/*
 * Abstract MonoBehaviour whose Init calls the subclass's InitUi and whose Start sets a fixed
 * starting orientation.
 */
using UnityEngine;

public abstract class Test : MonoBehaviour {
    protected int a;
    public abstract void InitUi();
    public virtual void Init() {
        InitUi();
    }

    // Use this for initialization
    void Start() {
        // This first assignment replaces any existing rotation. Each later one premultiplies, so
        // the result turns 10° about X, then 90° about Y, then 130° about Z (the two Z turns add
        // up).
        transform.rotation = Quaternion.AngleAxis(10, new Vector3(1, 0, 0));
        transform.rotation = Quaternion.AngleAxis(90, new Vector3(0,1, 0)) * transform.rotation;
        transform.rotation = Quaternion.AngleAxis(100, new Vector3(0, 0, 1)) * transform.rotation;
        transform.rotation = Quaternion.AngleAxis(30, new Vector3(0, 0, 1))* transform.rotation;
        
    }

    // Update is called once per frame
    void Update() {

    }
}

class ClassA {
    int value;
}
