/*
 * Drives the main screen. Start logs in and then chains requests, each started from the previous
 * callback: shop item list, retry of unfinished purchases and consume transactions, message list,
 * genre list and user. Any response rejected by ValidateResponseWhileStartup stops the chain.
 * ActiveContents shows one entry of mainContentsList, picked by the numeric kViewKind value,
 * refreshes the fruit labels from the cached user and sends viewWillAppear to that entry so it
 * loads its own data. The static displayViewKind keeps the last view, and completed purchases
 * reload the user.
 */
using UnityEngine;
using App.Data;
using App.Model;
using App.Data.Purchase;
using App.Widget;

namespace App.Controller
{
    public class MainController : SideMenuSceneController<MainController>
    {
        // Inspector
        public GameObject itemBar;
        public GameObject sortBar;
        /// <summary>
        /// Indexed by (int)kViewKind, so the inspector order must match the enum values.
        /// </summary>
        public GameObject[] mainContentsList;
        public UILabel nickName;
        public UILabel starFruitsLabel;
        public UILabel miracleFruitsLabel;
        public StaminaGauge cherryGauge;

        /// <summary>
        /// Filled during startup and read by MessageController when a gift is opened.
        /// </summary>
        public ShopItemList shopItemList;

        MessageList messageList;
        User user;

        /// <summary>
        /// Static, so it outlives this component; a reloaded main scene starts again on the last
        /// view shown.
        /// </summary>
        static kViewKind displayViewKind = kViewKind.Top;

        private void OnEnable()
        {
            if(NorridorInAppPurchase.Instance != null){
                // Subscribed only if the purchase singleton exists when enabled; OnDisable removes
                // the handler so a disabled or destroyed controller is not called back.
                NorridorInAppPurchase.Instance.buyItemCompletedCallback += OnPurchaseCompleted;
            }
        }

        private void OnDisable()
        {
            if(NorridorInAppPurchase.Instance != null){
                NorridorInAppPurchase.Instance.buyItemCompletedCallback -= OnPurchaseCompleted;
            }
        }

        private void OnPurchaseCompleted(AsyncResult result)
        {
            Debug.Log("******************** MainController.OnPurchaseCompleted *************************");
            // Only a successful purchase reloads the user and, through it, the fruit labels.
            if(result.Success){
                ReloadUser();
            }
        }

        private void ReloadUser()
        {
            NorridorApi.Instance.GetUser(GetUserCallback, false);
        }

        private void ActiveContents(kViewKind viewKind)
        {
            // Navigation Title
            string title = string.Empty;
            // Only Top, Message and Setting get a title; any other kind sets an empty one.
            if(viewKind == kViewKind.Top){
                title = "TOP PAGE";
            }else if(viewKind == kViewKind.Message){
                title = "MESSAGE";
            }else if(viewKind == kViewKind.Setting){
                title = "SETTING";
            }
            SetNavigationTitle(title);

            // viewType takes the kViewType with the same number as viewKind, except Category,
            // which is forced to TopAndCollection.
            kViewType viewType = (kViewType)viewKind;
            if(viewKind == kViewKind.Category){
                viewType = kViewType.TopAndCollection;
            }
            for(int i = 0; i < mainContentsList.Length; i++){
                mainContentsList[i].SetActive( i == (int)viewKind );
            }

            // The item and sort bars show only for TopAndCollection.
            bool isBarActive = viewType == kViewType.TopAndCollection ? true : false;
            itemBar.SetActive(isBarActive);
            sortBar.SetActive(isBarActive);

            // reset scroll position
            Vector3 position = mainContentsList[(int)viewKind].transform.localPosition;
            position.x = 0.0f;
            mainContentsList[(int)viewKind].transform.localPosition = position;

            if(user != null){
                // "000" pads to three digits: 7 shows as "007", while 1234 stays "1234".
                starFruitsLabel.text = user.star_fruits.ToString("000");
                miracleFruitsLabel.text = user.miracle_fruits.ToString("000");
                cherryGauge.Update();
            }

            Loading.Close();

            // viewWillAppear
            GameObject content = mainContentsList[(int)viewKind];
            // Reaches the viewWillAppear of the controller on that entry, such as TopController,
            // MessageController or SettingController, each of which starts its own fetch.
            content.SendMessage("viewWillAppear");

            displayViewKind = viewKind;
        }

        public override void Start()
        {
            base.Start();

            StartBGM();

            // A non-Top view is shown at once; Top waits until GetUserCallback has the user.
            if(displayViewKind != kViewKind.Top){
                ActiveContents(displayViewKind);
            }

            NorridorApi.Instance.Login(LoginCallback, Session.DeviceToken);
        }

        private void LoginCallback(APIResponse resp)
        {
            if(ValidateResponseWhileStartup(resp)){
                NorridorApi.Instance.GetShopItemList(GetShopItemListCallback, false);
            }
        }

        private void GetShopItemListCallback(APIResponse resp)
        {
            if(ValidateResponseWhileStartup(resp)){
                shopItemList = (ShopItemList)resp;
                // Unfinished purchases are retried with the fresh item list. Consume retries then
                // run and call StartGetMessageList when done, so the chain continues only through
                // that callback.
                NorridorInAppPurchase.Instance.RetryUnfinishedBuyShopItem(shopItemList);
                NorridorInAppPurchase.Instance.RetryConsumeTransactions(StartGetMessageList);
            }
        }

        private void StartGetMessageList()
        {
            NorridorApi.Instance.GetMessageList(GetMessageListCallback, false);
        }

        private void GetMessageListCallback(APIResponse resp)
        {
            if(ValidateResponseWhileStartup(resp)){
                messageList = (MessageList)resp;
                NorridorApi.Instance.GetGenreList(GetGenreListCallback, false);
            }
        }

        private void GetGenreListCallback(APIResponse response)
        {
            if(ValidateResponseWhileStartup(response)){
                GenreList genreList = (GenreList)response;
                GenreListView.Instance.Initialize(genreList);
                NorridorApi.Instance.GetUser(GetUserCallback, false);
            }
        }

        private void GetUserCallback(APIResponse resp)
        {
            if(ValidateResponseWhileStartup(resp)){
                user = (User)resp;
                nickName.text = user.nickname;

                // Top is activated here so its labels have the user; other views were already
                // activated in Start, so loading is only closed. After a purchase reload, this
                // branch shows Top again and sends it viewWillAppear again.
                if(displayViewKind == kViewKind.Top){
                    ActiveContents(displayViewKind);
                }else{
                    Loading.Close();
                }
            }
        }

        private void OnClickTopButton()
        {
            SideMenuClose();
            SetNavigationTitle("TOP");
            ActiveContents(kViewKind.Top);

            // The kViewKind.Top entry must hold the TopController.
            GameObject scrollViewObject = mainContentsList[(int)kViewKind.Top];
            // GetComponent gives null if that entry has no TopController.
            TopController controller = scrollViewObject.GetComponent<TopController>();
            controller.ResetSelectedGenre();
            controller.orderType = PCSoftList.Order.ReleaseDate;

            // SetSortBar is sent with true here and with false on genre selection.
            sortBar.SendMessage("SetSortBar", true);
        }

        private void OnClickMessageButton()
        {
            SideMenuClose();
            ActiveContents(kViewKind.Message);
        }

        private void OnClickSettingButton()
        {
            SideMenuClose();
            ActiveContents(kViewKind.Setting);
        }

        private void OnSelectGenre(Genre genre)
        {
            SideMenuClose();
            ActiveContents(kViewKind.Top);

            string title = genre.genre_name;
            // Set after ActiveContents so the genre name replaces the title ActiveContents has
            // just written.
            SetNavigationTitle_ja(title);

            sortBar.SendMessage("SetSortBar", false);
        }

        private void OnBuyItemFinished()
        {
            ReloadUser();
        }

        public void PopUpRightButtonHandler()
        {
        }

        public void PopUpLeftButtonHandler()
        {
        }
    }
}
