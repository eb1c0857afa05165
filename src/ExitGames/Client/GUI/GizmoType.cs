namespace ExitGames.Client.GUI
{
    /// <summary>
    /// Internally used type/definition of gizmo that's used to visualize a debug gui field.
    /// </summary>
    public enum GizmoType
    {
        /// <summary>
        /// Wire sphere
        /// </summary>
        WireSphere = 0,
        
        /// <summary>
        /// Sphere
        /// </summary>
        Sphere = 1,
        
        /// <summary>
        /// Wire cube
        /// </summary>
        WireCube = 2,
        
        /// <summary>
        /// Cube
        /// </summary>
        Cube = 3
    }
}
