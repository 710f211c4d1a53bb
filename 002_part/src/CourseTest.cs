/*
 * After a 0.3-second delay, messages OnLoadComplete to this object, then sets
 * GlobalProperty.LoadComplete.
 */
using UnityEngine;
public class CourseTest : MonoBehaviour 
{
    private void Start()
    {
        this.Invoke("ResLoadComplete",0.3f);
    }
    void ResLoadComplete()
    {
        gameObject.SendMessage("OnLoadComplete");
        GlobalProperty.LoadComplete=true;
    }
}
