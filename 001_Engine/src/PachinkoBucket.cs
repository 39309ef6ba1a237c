/*
 * A named bucket and the win it pays before scaling by the bet.
 */
namespace Engine
{
    public class PachinkoBucket
    {
        public Resource UnscaledWin;
        public string BucketName;
    }
}
