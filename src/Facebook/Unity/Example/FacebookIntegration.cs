/*
 * Drives the login, share and invite buttons through the SDK's static FB calls. Start initializes
 * the SDK if needed and shows either the login button or the share and invite buttons, according
 * to the login state. The login and logout handlers switch those buttons straight away, before the
 * SDK answers. Every request reports back through HandleResult, which fills the Status and
 * LastResponse fields from ConsoleBase and writes to LogView.
 */
namespace Facebook.Unity.Example
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    internal class FacebookIntegration : ConsoleBase
    {

        public Image fbLogin;

        public Image fbShare;

        public Image fbInvite;

        private string shareLink="https://play.google.com/store/apps/details?id=com.lansalio.spacebattleship";


        private void Start()
        {
            // Init runs once; later scene loads find the SDK already initialized and skip it.
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(this.OnInitComplete, this.OnHideUnity);
                this.Status = "FB.Init() called with " + FB.AppId;
            }

            // Login state is read right after Init is called, before OnInitComplete has run.
            if(FB.IsLoggedIn)
            {
                fbLogin.gameObject.SetActive(false);

                    fbShare.gameObject.SetActive(true);
                    fbInvite.gameObject.SetActive(true);
        
            }
            else
            {
                fbLogin.gameObject.SetActive(true);
                    fbShare.gameObject.SetActive(false);
                    fbInvite.gameObject.SetActive(false);
    
            }
            
        }

        
        public void facebookLogin()
        {

            fbLogin.gameObject.SetActive(false);

                fbShare.gameObject.SetActive(true);
                fbInvite.gameObject.SetActive(true);
        
            // When already logged in, only the buttons change and no login request is made.
            if (!FB.IsLoggedIn)
            {
                this.CallFBLogin();
                this.Status = "Login called";
            }

        }

        public void facebookLogOut()
        {

            fbLogin.gameObject.SetActive(true);

                fbShare.gameObject.SetActive(false);
                fbInvite.gameObject.SetActive(false);

            this.CallFBLogout();
            this.Status = "Logout called";
        }



        public void facebookShare()
        {
            // Only the link is filled in; title and description are empty and no image is given.
            FB.ShareLink(
            new System.Uri(this.shareLink), string.Empty, string.Empty, null, this.HandleResult);
        }


        public void facebookInvite()
        {
            // Only the message text is set; the other request options are left null or empty.
            FB.AppRequest(
            "Dude, you must play this!",
            null,
            null,
            null,
            null,
            string.Empty,
            string.Empty,
            this.HandleResult);
        }


        private void CallFBLogin()
        {
            List<string> list = new List<string>();
            list.Add("publish_actions");
            // Asks for publish permission, not read permissions.
            FB.LogInWithPublishPermissions(list, this.HandleResult);
        }

        private void CallFBLogout()
        {
            FB.LogOut();
        }


        protected void HandleResult(IResult result)
        {

            // A null result sets only LastResponse and leaves Status unchanged.
            if (result == null)
            {
                this.LastResponse = "Null Response\n";
                LogView.AddLog(this.LastResponse);
                return;
            }

            // Clears any texture left from an earlier response.
            this.LastResponseTexture = null;

            // Some platforms return the empty string instead of null.
            if (!string.IsNullOrEmpty(result.Error))
            {
                this.Status = "Error - Check log for details";
                this.LastResponse = "Error Response:\n" + result.Error;
                LogView.AddLog(result.Error);
            }
            else if (result.Cancelled)
            {
                this.Status = "Cancelled - Check log for details";
                this.LastResponse = "Cancelled Response:\n" + result.RawResult;
                LogView.AddLog(result.RawResult);
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                this.Status = "Success - Check log for details";
                this.LastResponse = "Success Response:\n" + result.RawResult;
                LogView.AddLog(result.RawResult);
            }
            else
            {
                // Status is not updated in the empty case, so it keeps its earlier value.
                this.LastResponse = "Empty Response\n";
                LogView.AddLog(this.LastResponse);
            }

        }

        private void OnInitComplete()
        {
            this.Status = "Success - Check log for details";
            this.LastResponse = "Success Response: OnInitComplete Called\n";
            string logMessage = string.Format(
                    "OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
                    FB.IsLoggedIn,
                    FB.IsInitialized);
            LogView.AddLog(logMessage);
            
        }

        /// <summary>
        /// Called when the SDK shows or hides the game; isGameShown tells which one.
        /// </summary>
        private void OnHideUnity(bool isGameShown)
        {
            this.Status = "Success - Check log for details";
            this.LastResponse = string.Format("Success Response: OnHideUnity Called {0}\n", isGameShown);
            LogView.AddLog("Is game shown: " + isGameShown);
        }
    }
}
