/*
 * Snaps a vertically scrolling panel to one element. Each frame, Update measures every element's
 * vertical distance from the center marker and finds the closest one. Unless the user is dragging,
 * it eases the panel toward the target element. GoToElement sets an explicit target that holds
 * until IsDragging(true) clears it. The distance arrays exist only between OnEnable and OnDisable,
 * and their size comes from the element count taken in Awake.
 */
using UnityEngine;

public class SimpleScrollSnap : MonoBehaviour
{
    public RectTransform panel;            
    public GameObject[] elements;         
    public RectTransform center;            

    private float[] distance;               
    private float[] distanceAbs;            
    private float[] distReposition;           
    private bool dragging;  
    private bool listing;    
    private int minElementNum; 
    private int targetElementNum; 
    private int activeElementNum; 
    private int targetElementItemIndex; 
    private int bttnLenght; 

    private float healthSliderValue; 
    private float speedSliderValue; 
    private float damageSliderValue;

    private float minDistance;
    private RectTransform centerTransform;
    private float newY;
    private Vector2 newPosition;

    private void Awake()
    {
        bttnLenght = elements.Length;
        centerTransform = center.GetComponent<RectTransform>();
    }
    private void OnEnable()
    {
        distance = new float[bttnLenght];
        distanceAbs = new float[bttnLenght];
        distReposition = new float[bttnLenght];
        SnapProcess();
        listing = false;
        dragging = false;
    }
    public void SnapProcess()
    {
        
    }
    private void OnDisable()
    {
        listing = false;
        dragging = false;
        distance = null;
        distanceAbs = null;
        distReposition = null;

    }
    void Update()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            distReposition [i] = centerTransform.position.y - elements [i].GetComponent<RectTransform> ().position.y;
            distanceAbs[i] = centerTransform.position.y - elements[i].transform.position.y;
            distance[i] = Mathf.Abs(distReposition[i]);
        }
        minDistance = Mathf.Min(distance);

        for (int j = 0; j < elements.Length; j++)
        {
            // Compares exactly against the minimum; on a tie the later index wins, because the
            // loop keeps overwriting.
            if (minDistance == distance[j])
            {
                minElementNum = j;
            }
        }
        // While listing, the target set by GoToElement is kept instead of the closest element.
        if (!listing)
        {
            targetElementNum = minElementNum;
        }

        Vector2 positio = elements[targetElementNum].GetComponent<RectTransform>().anchoredPosition;
        print(positio.y +"     " + panel.anchoredPosition.y);

        if(!dragging){
            LerpToBtn (elements[targetElementNum].GetComponent<RectTransform>().anchoredPosition.y);
        }

    }
    private void LerpToBtn(float position)
    {
        // Closes the fraction deltaTime*20 of the remaining gap each frame, which is about a third
        // at 60 fps.
        newY = Mathf.Lerp(panel.anchoredPosition.y, position, Time.deltaTime * 20f);
        newPosition = new Vector2(panel.anchoredPosition.x, newY);
        panel.anchoredPosition = newPosition;
        // SnapProcess runs once each time the target changes, not every frame.
        if(activeElementNum != targetElementNum){
            activeElementNum = targetElementNum;
            SnapProcess();
        }
    }

    public void IsDragging(bool drag){
        if (drag) {
            // Starting a drag drops any GoToElement target, so after release the panel snaps to
            // the closest element.
            listing = false;
        }
        dragging = drag;
    }
    public void GoToElement(int changePosCount)
    {
        listing = true;

        // Steps from the currently closest element, not from the previous target. Results out of
        // range wrap to the other end; for example, -1 from element 0 goes to the last element.
        int position = minElementNum + changePosCount;
        if (position < 0) {
            position = elements.Length - 1; 
        }
        if (position > elements.Length - 1) {
            position = 0;
        }
        targetElementNum = position;
    }
}
