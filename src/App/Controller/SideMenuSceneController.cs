/*
 * Base for scenes with a sliding side menu. sideMenuStatus moves from Closed to OpenAni to Opened
 * to CloseAni and back to Closed. The Will methods start an animation, Update slides mainContents
 * 50 units per frame toward x 450 or 0, and the Did methods settle the state. Derived classes must
 * call base.Start so the menu starts hidden.
 */
using UnityEngine;

namespace App.Controller
{
    public abstract class SideMenuSceneController<T> : SceneController<T> where T : MonoBehaviour
    {
        // inspector
        public GameObject mainContents;
        public GameObject sideMenuContents;
        public GameObject mainContentsOverly;

        private kSideMenuStatus sideMenuStatus = kSideMenuStatus.Closed;

        public override void Start()
        {
            base.Start();

            sideMenuContents.SetActive(false);
        }

        public virtual void Update()
        {
            // If mainContents is null, nothing moves and the status stays in its animating state.
            if(mainContents != null && isSideMenuAnimating()){
                Vector3 position = mainContents.transform.localPosition;
                if(sideMenuStatus == kSideMenuStatus.OpenAni){
                    // The step is per frame, not per second: opening from 0 reaches 450 in 9
                    // frames.
                    position.x += 50.0f;
                    if(position.x >= 450.0f){
                        position.x = 450.0f;
                        SideMenuDidAppear();
                    }
                }else{
                    position.x -= 50.0f;
                    if(position.x <= 0.0f){
                        position.x = 0.0f;
                        SideMenuDidDisappear();
                    }
                }

                mainContents.transform.localPosition = position;
            }
        }

        public virtual void SideMenuWillAppear()
        {
            mainContentsOverly.SetActive(true);
            sideMenuStatus = kSideMenuStatus.OpenAni;
            // The menu is activated as opening starts but hidden only in SideMenuDidDisappear, so
            // it stays visible while the content slides back.
            sideMenuContents.SetActive(true);
        }

        public virtual void SideMenuDidAppear()
        {
            sideMenuStatus = kSideMenuStatus.Opened;
        }

        public virtual void SideMenuWillDisappear()
        {
            mainContentsOverly.SetActive(false);
            sideMenuStatus = kSideMenuStatus.CloseAni;
        }

        public virtual void SideMenuDidDisappear()
        {
            sideMenuStatus = kSideMenuStatus.Closed;
            sideMenuContents.SetActive(false);
        }

        private bool isSideMenuAnimating()
        {
            return sideMenuStatus == kSideMenuStatus.OpenAni || sideMenuStatus == kSideMenuStatus.CloseAni;
        }

        public void SideMenuOpenButtonHandler()
        {
            // Taps during an animation are ignored; otherwise Closed opens and Opened closes.
            if(isSideMenuAnimating()){
                return;
            }
            if(sideMenuStatus == kSideMenuStatus.Closed){
                SideMenuOpen();
            }else{
                SideMenuClose();
            }
        }

        public virtual void SideMenuOpen(){
            SideMenuWillAppear();
        }

        public virtual void SideMenuClose()
        {
            // There is no state check here: on a menu that is already closed, Update moves x from
            // 0 to -50, clamps it to 0 and reaches Closed again on the next frame.
            SideMenuWillDisappear();
        }

        public bool isSideMenuOpened()
        {
            // Returns false during either animation.
            return sideMenuStatus == kSideMenuStatus.Opened ? true : false;
        }
    }
}
