namespace GarneVio.Client.Explorer.Enums
{
    /// <summary>
    ///      Distinguishes whether a shell item is a Resource, a Parent or a Child.
    /// </summary>
    enum RelationType
    {
        /// <summary>
        /// SHELLITEM is neither a RESOURCE nor PARENT nor CHILD.
        /// </summary>
        None = 0,
        /// <summary>
        /// SHELLITEM is a RESOURCE (something like "mydocuments").
        /// </summary>
        Resource,
        /// <summary>
        /// SHELLITEM is a PARENT (ancestor similar to Resource).
        /// </summary>
        Parent,
        /// <summary>
        /// SHELLITEM is a CHILD (child of Resource / Parent).
        /// </summary>
        Child
    }

}
