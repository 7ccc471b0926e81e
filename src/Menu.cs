/*
 * Opens and closes a UI panel through its Animator's IsOpen parameter, and stretches the panel to
 * its anchors on Awake.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{

    private Animator _animtor;

    public bool IsOpen {
        get { return _animtor.GetBool("IsOpen"); }
        set { _animtor.SetBool("IsOpen", value); }
    }

    public void Awake() {

        _animtor = GetComponent<Animator>();
        var rectTransform = GetComponent<RectTransform>();

        // Zero offsets make the rect match its anchors exactly.
        rectTransform.offsetMin = rectTransform.offsetMax = new Vector2(0, 0);

    }

    // Disables this object.
    public void ResetObject() {
        gameObject.SetActive(false);
    }

    public void DisableObject(string gameObjectName) {

        GameObject panelObject = GameObject.Find(gameObjectName);
        // Inactive or missing objects are skipped.
        if (panelObject != null && panelObject.activeSelf == true) {
            panelObject.SetActive(false);
        }

    }

}
