/*
 * Draws the Unity inspector for ReadmeBE2 assets, showing its comment in a help box and its
 * description as a label, without the default header.
 */
using UnityEditor;

[CustomEditor(typeof(ReadmeBE2))]
[InitializeOnLoad]
public partial class ReadmeEditorBE2 : Editor {

    /// <summary>
    /// Left empty so Unity draws no default inspector header.
    /// </summary>
    protected override void OnHeaderGUI()
    {
    }

    public override void OnInspectorGUI()
    {
        ReadmeBE2 readme = (ReadmeBE2)target;
        EditorGUILayout.HelpBox(readme.comment, MessageType.None);
        ShowDescription(readme);
        // Runs on every inspector redraw, so the asset is marked as modified whenever it is shown.
        EditorUtility.SetDirty(readme);

    }

    private void ShowDescription(ReadmeBE2 readme)
    {
        EditorGUILayout.LabelField(readme.description);
    }

}
