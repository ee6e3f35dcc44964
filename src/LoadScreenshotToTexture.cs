using UnityEngine;
using System.Collections;

public class LoadScreenshotToTexture : MonoBehaviour
{
    public UITexture _uiTexture = null;

    protected string _imagePath = string.Empty;
    
    protected static readonly string _LocalFilePrefix = "file://";

    public string _ImagePath { get { return _imagePath; } set { _imagePath = value; } }
    
    protected void Awake()
    {
        float screenHeightWidthRatio = (float)Screen.height / (float)Screen.width;
        
        Vector2 newDimensions = new Vector2((float)_uiTexture.width, (float)_uiTexture.height);
        // Keeps the width and sets the height from the screen ratio; for example, a width of 400
        // on a 1920×1080 screen gives a height of 225.
        newDimensions.y = newDimensions.x * screenHeightWidthRatio;
        
        _uiTexture.SetDimensions(Mathf.RoundToInt(newDimensions.x), Mathf.RoundToInt(newDimensions.y));
    }

    public IEnumerator LoadScreenshotCoroutine()
    {
        WWW www = new WWW(_imagePath);
        
        yield return www;
        
        _uiTexture.mainTexture = www.texture;
    }
    
    public void LoadScreenshot(string imagePath)
    {
        _imagePath = _LocalFilePrefix + imagePath;
        
        // Started by name, so the coroutine method must keep this exact name.
        StartCoroutine("LoadScreenshotCoroutine");
    }
}
