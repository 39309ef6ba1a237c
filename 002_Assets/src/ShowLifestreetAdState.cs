/*
 * Web-page ad step of the fallback chain. On entry it reports a fill failure straight away, so the
 * chain moves on to the next network. ShowLifestreetAd runs JavaScript in the hosting page through
 * Application.ExternalEval. It loads the network's script, hides the Unity canvas and lays a
 * dimmed full-screen overlay over it. The overlay holds a 300x250 slot and a close button that
 * removes the overlay and makes the canvas visible again.
 */
using UnityEngine;
using Engine;

public class ShowLifestreetAdState : ShowAdState
{
    public ShowLifestreetAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback, index){
		NetworkName = "lifestreet";
    }
	
	public override void EnterState ()
	{
		base.EnterState();
        // No request is made on entry, so reaching this network always hands control to
        // AdFillFailed.
        AdFillFailed();

	}

	public void ShowLifestreetAd()
	{
        LifestreetConfig data = PlatformConstants.GetConfig<LifestreetConfig>();
        // Inserts an async script tag ahead of the page's first script; the site id from the
        // config is appended to the query string.
        Application.ExternalEval("var jscript = document.createElement('script');" + "jscript.setAttribute('type', 'text/javascript');" + "jscript.async = true;" + "jscript.src = '//ads.lfstmedia.com/getad?site=" + data.SiteId + "';" + "var stag = document.getElementsByTagName('script')[0];" + "stag.parentNode.insertBefore(jscript, stag);");

        // The canvas is hidden rather than removed, so the close handler can restore it by the
        // same 'canvas' id.
        string ad_creator_script = "var unity_canvas = document.getElementById('canvas');" +
            "unity_canvas.style.visibility = 'hidden';";


       // Each box is centred by putting its top-left corner at 50% and pulling it back with
       // negative margins. The container spans -150..+150 px horizontally and -125..+125 px
       // vertically from the centre. The 47 px button spans +127..+174 horizontally and -148..-101
       // vertically, so it straddles the container's top-right corner by 23 px on each axis. The
       // delayedAdBuilder function polls every 20 ms until the loaded script defines LSM_Slot,
       // then renders into lsm_ad_container.
       ad_creator_script += "var ad_div = document.createElement('div');" +
                "ad_div.setAttribute('id', 'lsm_ad_div');" +
                "ad_div.style.textAlign = 'center';" +
                "ad_div.style.position = 'absolute';" +
                "ad_div.style.top = '0';" +
                "ad_div.style.zIndex = '1';" +
                "ad_div.style.width = '100%';" +
                "ad_div.style.height = '100%';" +
                "ad_div.style.backgroundColor = 'rgba(0, 0, 0, 0.85)';" +

                "var ad_container = document.createElement('div');" +
                "ad_container.setAttribute('id', 'lsm_ad_container');" +

                // ad_container.style.top is hardcoded to 50% to align with the body
                "ad_container.style.position = 'absolute';" +
                "ad_container.style.top = '50%';" +

                // 'This ad unit is 300x250, so the ad is centered horizontally by setting left = 50% and marginLeft = -150px'
                "ad_container.style.left = '50%';" +
                "ad_container.style.marginTop = '-125px';" +
                "ad_container.style.marginLeft = '-150px';" +
                "ad_container.style.width = '300px';" +
                "ad_container.style.height = '250px';" +

                "var close_button = document.createElement('div');" +
                "close_button.setAttribute('id', 'close_button');" +
                "close_button.style.position = 'absolute';" +
                "close_button.style.top = '50%';" +
                "close_button.style.left = '50%';" +
                "close_button.style.marginTop = '-148px';" +
                "close_button.style.marginLeft = '127px';" +
                "close_button.style.width = '47px';" +
                "close_button.style.height = '47px';" +

                "close_button.style.backgroundImage = 'url(\\'https://cdn.example/slots/Web/button_back.png\\')';" +
                "close_button.style.backgroundSize = '47px 47px';" +
                "close_button.style.zIndex = '1';" +

                "close_button.onclick = function() { " +
                "var elem = document.getElementById('lsm_ad_div'); " +
                "elem.parentNode.removeChild(elem); " +
            	"var unity_canvas = document.getElementById('canvas'); " +
            	"unity_canvas.style.visibility = 'visible'; " +
                "};" +

                "ad_div.appendChild(close_button);" +
                "ad_div.appendChild(ad_container);" +
                "var body = document.getElementsByTagName('body')[0];" +
                "var insertionPoint = body.children[0];" +
                "body.insertBefore(ad_div, insertionPoint);" +

                "(function delayedAdBuilder() {" +
                "if (typeof LSM_Slot !== 'undefined') {" +
                "LSM_Slot({" +
                "slot: '" + data.SlotId + "'," +
                "adkey: '" + data.AdKey + "'," +
                "ad_size: '300x250'," +
                "_render_div_id: 'lsm_ad_container'" +
                "});" +
                "} else {" +
                "setTimeout(delayedAdBuilder, 20);" +
                "}" +
                "})();";
        // The overlay is built only after the loader tag is inserted; the polling covers the time
        // until that script finishes loading.
        Application.ExternalEval(ad_creator_script);
        // Filled is reported as soon as the script is injected, without waiting for the ad to
        // render.
        AdFilled();
	}	
}
