/*
 * Builds three combined meshes from one tree mesh placed at many transforms. Trunks come from
 * submesh 0 for every tree. Leaves come from submesh 1, split between a normal and a yellow leaf
 * mesh.
 */
using UnityEngine;

public class forestCombine : MonoBehaviour {
    public static int siTreeCount = 60;

    public MeshFilter tree;
    public MeshFilter leaves;
    public MeshFilter leaves_yellow;
    // Use this for initialization
    void Start () {
        enabled = false;
    }
	
	public void CombineTrees(Mesh meshTree, Matrix4x4[] positions)
    {
        // The arrays are sized from siTreeCount, with half of the entries going to each leaf mesh.
        CombineInstance[] treePositions = new CombineInstance[siTreeCount];
        CombineInstance[] leavesPositions = new CombineInstance[siTreeCount/2];
        CombineInstance[] leavesPositions_yellow = new CombineInstance[siTreeCount/2];

        CombineInstance[] listpositions = leavesPositions;
        int deltaIndex = 0;
        int offsetIndex = 0;

        // Scale is applied after curpos in the product, so each tree shrinks in its own local
        // space while its position is kept.
        Matrix4x4 scaled = Matrix4x4.Scale(new Vector3(0.5f, 0.5f, 0.5f));
        foreach (var curpos in positions)
        {
            treePositions[deltaIndex].mesh = meshTree;
            treePositions[deltaIndex].subMeshIndex = 0;
            treePositions[deltaIndex].transform = curpos * scaled;

            // With 60 trees, positions 0–29 fill leaves, and positions 30–59 fill leaves_yellow at
            // indices 0–29 through offsetIndex.
            if(deltaIndex == siTreeCount/2)
            {
                listpositions = leavesPositions_yellow;
                offsetIndex = siTreeCount/2;
            }
            listpositions[deltaIndex - offsetIndex].mesh = meshTree;
            listpositions[deltaIndex - offsetIndex].subMeshIndex = 1;
            listpositions[deltaIndex - offsetIndex].transform = curpos * scaled;
            deltaIndex++;
        }

        //combine 
        tree.mesh = new Mesh();
        tree.mesh.CombineMeshes(treePositions);

        leaves.mesh = new Mesh();
        leaves.mesh.CombineMeshes(leavesPositions);

        leaves_yellow.mesh = new Mesh();
        leaves_yellow.mesh.CombineMeshes(leavesPositions_yellow);
    }
}
