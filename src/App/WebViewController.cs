/*
 * Prepares the web view scene in Awake from values set in WebViewDataTransfer. It sets the title
 * in English or Japanese style as the caller chose and maps webKind to one of four URLs from
 * Norridor.AppConfig. It stores that URL as the production or development URL depending on
 * BaseConfig.Environment, then activates the view.
 */
using UnityEngine;
using App.Widget;
using App.Data;

namespace App
{
    namespace Controller
    {
        public class WebViewController : SceneController<WebViewController>
        {
            // inspector
            public ScalableWebView scalableWebView;

            void Awake()
            {
                // Navigation Title
                string title = WebViewDataTransfer.Instance.navigationTitle;
                // A null title leaves the navigation title as it is.
                if(title != null){
                    bool isEN = WebViewDataTransfer.Instance.isNavigationTitle_en;
                    if(isEN){
                        SetNavigationTitle(title);
                    }else{
                        SetNavigationTitle_ja(title);
                    }
                }

                // WebViewの表示内容
                string webURL = string.Empty;
                // Any other kind leaves the URL empty.
                if(WebViewDataTransfer.Instance.webKind == kWebKind.Privacy){
                    webURL = Norridor.AppConfig.webURL_Privacy;
                }else if(WebViewDataTransfer.Instance.webKind == kWebKind.Help){
                    webURL = Norridor.AppConfig.webURL_Help;
                }else if(WebViewDataTransfer.Instance.webKind == kWebKind.Syoutori){
                    webURL = Norridor.AppConfig.webURL_Syoutori;
                }else if(WebViewDataTransfer.Instance.webKind == kWebKind.Kiyaku){
                    webURL = Norridor.AppConfig.webURL_Kiyaku;
                }

				if(BaseConfig.Environment == BaseConfig.EnvironmentType.Production){
                	scalableWebView.productionUrl = webURL;
				}else{
					scalableWebView.developmentUrl = webURL;
				}

                // Activated only after the URL has been assigned.
                scalableWebView.gameObject.SetActive(true);
            }
        }
    }
}
