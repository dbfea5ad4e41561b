/*
 * Test component that, on a button press, draws testName in the chosen font into a texture and
 * shows it, tinted with fontColor, on the target mesh.
 */
using UnityEngine;

public class NameTagTest : MonoBehaviour {

    [SerializeField]
    private Font font;

    [SerializeField]
    private Color32 fontColor;

    [SerializeField]
    private GameObject targetNameMeshObject;

    [SerializeField]
    private string testName = "유니티";
    
    public void OnGUI()
    {
        if(GUI.Button(new Rect(0, 0, 100, 100), "test"))
        {
            // Each click creates a new maker and texture.
            TextToTextureMaker textToTextureMaker = new TextToTextureMaker();

            Texture2D nickNameTexture = textToTextureMaker.GetTextureFromText(font, testName, 50, 256, 128);


            MeshRenderer targetNameMesh = targetNameMeshObject.GetComponent<MeshRenderer>();

            targetNameMesh.material.mainTexture = nickNameTexture;
            targetNameMesh.material.SetColor("_TintColor",fontColor);
        }
    }
}
