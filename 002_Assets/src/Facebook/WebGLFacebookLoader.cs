/*
 * Supplies the SDK loader with the WebGLFacebook component, obtained through FBComponentFactory.
 */
namespace Facebook
{
    public class WebGLFacebookLoader : FB.InternalWebGLFacebookLoader
    {
        protected override IFacebook fb
        {
            get { return FBComponentFactory.GetComponent<WebGLFacebook>(); }
        }
    }
}
