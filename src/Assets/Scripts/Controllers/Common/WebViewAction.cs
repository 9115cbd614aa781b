/*
 * Turns a web view request path and its arguments into an action type with its details. "close"
 * closes the view. "scene" loads a scene named by a case-insensitive enum parse and copies the
 * optional quest values into memory storage. "link" reads the URL and HTTP method, then chooses an
 * API request when the URL's host matches the API host, and opening the URI otherwise. Every
 * consumed key is removed from Args, and that is the caller's own dictionary, so only the
 * unconsumed parameters remain. An unknown path throws.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common
{
    public class WebViewAction
    {
        public WebViewAction(string path, Dictionary<string, string> args)
        {
            Path = path;      
            Args = args;

            switch (Path) 
            {
            case "close":
                Type = WebViewActionType.ClosingWebView;
                break;

            case "scene":
                Type = WebViewActionType.LoadingScene;
                // The "name" argument is required for scene actions.
                SceneName = Enum<SceneNames>.Parse(Args.GetValueOption("name").Get(), true);
                Args.Remove ("name");

   				// The selected area id is parsed as a 64-bit integer, saved in memory storage, and
   				// then dropped from Args.
   				var selectedAreaIdOption = Args.GetValueOption (QuestService.SelectedAreaId);
				if (selectedAreaIdOption.IsDefined ())
				{
					var selectedAreaId = Int64.Parse (selectedAreaIdOption.Get ());
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(QuestService.SelectedAreaId, selectedAreaId);
					Args.Remove (QuestService.SelectedAreaId);
				}

				var specialQuestTransitionOption = Args.GetValueOption (QuestService.SpecialQuestTransition);
				if (specialQuestTransitionOption.IsDefined()) 
                {
					var specialQuestTransition = Boolean.Parse(specialQuestTransitionOption.Get());
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save (QuestService.SpecialQuestTransition, specialQuestTransition);
					Args.Remove (QuestService.SpecialQuestTransition);
				}

				break;

            case "link":
                // Falls back to "get" when no "_method" argument is given.
                HttpMethod = Args.GetValueOption("_method").GetOrElse(DefaultHttpMethod);
                Args.Remove ("_method");

                var uri = new Uri(UnityEngine.WWW.UnEscapeURL(Args.GetValueOption("url").Get()));
                Args.Remove ("url");

                // Only the DNS-safe host is compared, so the scheme, port and path play no part in
                // choosing between an API request and opening the URI.
                Type = uri.DnsSafeHost == Managers.GlobalSetting.Api.Host.DnsSafeHost ? WebViewActionType.RequestingApi : WebViewActionType.OpeningUri;
    			Uri = uri;

                break;

            default:

                throw new InvalidOperationException ("Bad WebViewAction path: " + Path);
            }
        }

        public string Path { get; private set; }
        public Dictionary<string, string> Args { get; private set; }

        public WebViewActionType Type { get; private set;  }
        public SceneNames SceneName { get; private set; }
        public Uri Uri { get; private set; }
        public string HttpMethod { get; private set; }

        private readonly string DefaultHttpMethod = "get";
    }
}
