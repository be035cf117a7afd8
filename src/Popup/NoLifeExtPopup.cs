/*
 * Offers three ways to refill hearts when they run out: asking Facebook friends, buying the
 * "inapp10" store product, or spending 5000 coins. Button handlers each open a result popup that
 * destroys its own object on dismiss. Both labels are filled when the open animation finishes,
 * unless the popup is already being dismissed.
 */
using System;
using LocalData;
using Plugins.FBConnect;
using UnityEngine;

namespace Popup
{
    public class NoLifeExtPopup : PopupDialog
    {
        /// <summary>
        /// The coin cost of a full refill, used both for the check and deduction and for the label
        /// text.
        /// </summary>
        private const int COIN_FILL = 5000;

        [SerializeField]
        protected UILabel lCoin;

        [SerializeField]
        protected UILabel lShop;

        void ButtonCancel(GameObject go)
        {
            Dismiss();
        }

        /// <summary>
        /// When logged in, this shows a loading popup, fetches app requests and converts them to
        /// heart handles. If any handle is a GIFT, the request popup opens in Message mode,
        /// otherwise in Ask mode. When not logged in, it attempts a login first.
        /// </summary>
        void ButtonFacebook(GameObject go)
        {
            if (FBInterface.IsLogin())
            {
                LoadingPopup loadingPopup = LoadingPopup.Create(gameObject, "Loading...", false, delegate(PopupDialog popupDialog)
                    {
                        Destroy(popupDialog.gameObject);
                    });
                
                FBInterface.GetAppRequests(delegate(FBAppRequest[] requests)
                    {
                        loadingPopup.Dismiss();
                        
                        FBHeartHandle[] heartHandles = FBHeartHandle.Convert(requests);
                        if (Array.Exists(heartHandles, delegate(FBHeartHandle handle) { return handle.type == FBHeartHandle.Type.GIFT; }))
                        {
                            FbRequestPopup.Create(gameObject, FbRequestPopup.PopupType.Message, delegate(PopupDialog fBrequestDialog)
                                {
                                    Destroy(fBrequestDialog.gameObject);
                                });
                        }
                        else
                        {
                            FbRequestPopup.Create(gameObject, FbRequestPopup.PopupType.Ask, delegate(PopupDialog fBrequestDialog)
                                {
                                    Destroy(fBrequestDialog.gameObject);
                                });
                        }
                    });
            }
            else
            {
                FBInterface.Login(delegate(bool success)
                    {
                        // The retry depends on IsLogin rather than the success argument, and a
                        // login that fails ends here without calling the handler again.
                        if (FBInterface.IsLogin())
                            ButtonFacebook(go);
                    });
            }
        }

        void ButtonShop(GameObject go)
        {
            // The flag is shared by the loading popup's dismiss callback and the purchase
            // callback. If the loading popup is dismissed first, the cancel message appears. The
            // purchase callback clears the flag before dismissing the loading popup, so its own
            // dismissal only destroys it.
            bool continueProcress = true;
            LoadingPopup dialog_ = LoadingPopup.Create(gameObject, GameData.GetTranslate("Loading..."), false, delegate(PopupDialog dialog)
                {
                    if (continueProcress)
                    {
                        PractiscMorePopup.Create(gameObject, GameData.GetTranslate("User cancelled the request."), delegate(PopupDialog temp)
                            {
                                Destroy(temp.gameObject);
                            });
                        continueProcress = false;
                    }

                    Destroy(dialog.gameObject);
                });

            // The product is looked up by the "inapp10" id; obj reports whether the purchase
            // succeeded.
            LocalData.StoreData.Purchase(LocalData.StoreData.GetData("inapp10"), delegate(LocalData.StoreData data, bool obj)
                {
                    continueProcress = false;
                    PopupDialog.DialogDidDismissDelegate success = delegate(PopupDialog successDialog)
                    {
                        Destroy(successDialog.gameObject);
                    };
                    Debug.Log("inapp10 1");

                    if (obj)
                    {
                        // A successful purchase adds the full heart maximum. A failure shows
                        // InAppManager.lasterror instead.
                        GameData.AddHeart(Constant.Heart.HEART_MAX);

                        PractiscMorePopup.Create(gameObject, GameData.GetTranslate("purchase success"), success);
                        dialog_.Dismiss();
                    }
                    else
                    {
                        PractiscMorePopup.Create(gameObject, InAppManager.lasterror, success);
                        dialog_.Dismiss();
                    }
                });
        }

        void ButtonCoin(GameObject go)
        {
            int heart, second;
            GameData.GetHeart(out heart, out second);
            // A full heart count stops the refill before any coins are checked.
            if (heart >= Constant.Heart.HEART_MAX)
            {
                PractiscMorePopup.Create(gameObject, GameData.GetTranslate("your heart is full"), delegate(PopupDialog dialog)
                    {
                        Destroy(dialog.gameObject);
                    });
            }
            else
            {      
                UserData.GetData(delegate(UserData user)
                {
                    // With 7200 coins, a confirmed refill leaves 2200. Hearts are added, and the
                    // confirm popup dismissed, once Save calls back.
                    if (user.coin >= COIN_FILL)
                    {
                        ConfirmPopup.Create(gameObject, GameData.GetTranslate("confirm refill"), delegate(ConfirmPopup dialog, bool result)
                            {
                                if (result)
                                {
                                    user.coin -= COIN_FILL;
                                    user.Save(delegate(bool success)
                                        {
                                            GameData.AddHeart(Constant.Heart.HEART_MAX);
                                            dialog.Dismiss();
                                        });
                                }
                                else
                                    dialog.Dismiss();
                            }, delegate(PopupDialog dialog)
                            {
                                Destroy(dialog.gameObject);
                            });
                    }
                    else
                        PractiscMorePopup.Create(gameObject, GameData.GetTranslate("You don't have enough money."), delegate(PopupDialog dialog)
                            {
                                Destroy(dialog.gameObject);
                            });
                });
            }
        }

        public override void AnimationFinish()
        {
            // If the popup is already being dismissed, the labels are left unfilled.
            base.AnimationFinish();

            if (dismiss)
                return;

            lCoin.text = string.Format(GameData.GetTranslate("{0} coins refill all hearts"), COIN_FILL);
            // The price shown comes from the same "inapp10" product that ButtonShop purchases.
            lShop.text = string.Format(GameData.GetTranslate("Pay {0} refill all hearts."), StoreData.GetData("inapp10").price);
        }

        public delegate void ButtonSelectDelegate(ConfirmPopup dialog, bool result);

        public static NoLifeExtPopup Create(GameObject parent, DialogDidDismissDelegate dismissCallback)
        {
            GameObject load = Resources.Load<GameObject>("UI/Popup/popup_nolife_ext");
            GameObject clone = NGUITools.AddChild(parent, load);
            NoLifeExtPopup dialog = clone.GetComponent<NoLifeExtPopup>();
            NormalizeDepths(dialog);
            dialog.dismissCallback += dismissCallback;
            return dialog;
        }
    }
}
