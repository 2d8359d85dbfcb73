/*
 * An album panel that pages through a user's photos and lets the user upload or delete them,
 * showing wait indicators from an EVRONIALayout and the modal manager. sceneCreate stores the user
 * and layout, fills the labels and creates the cell list. It then either builds cells from the
 * current list or requests it, showing the layout wait indicator unless m_modal is set.
 * updatePhotos makes one cell per photo and requests each photo's info. onPhotoInfo counts the
 * replies and calls onReady, which centres the first photo. Adding runs from the picker through
 * onImagePicked and the upload to onPhotoUpload; deleting runs from del through the server reply
 * to onPhotoDel.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Media;
using SELSALIO.Common.Photo;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Common.Photo
{
    public class EVRONIAUserPhoto : EVRONIAObject
    {
        /// <summary>
        /// Set in sceneCreate. Its wait indicator is opened there and in del, and closed by
        /// onReady, onPhotoUpload and onPhotoDel.
        /// </summary>
        private EVRONIALayout m_layout;
        [SerializeField] protected GridLayoutGroup Glg;
        [SerializeField] protected EVRONIAObject UserPhotoCellPrefab;
        [SerializeField] protected RectTransform UserPhotoCellPlace;
        [SerializeField] protected EVRONIAPager m_pager;
        [SerializeField] protected Text m_counter;
        [SerializeField] protected Text m_empty;
        /// <summary>
        /// An index shared by m_user.m_photoList and m_PhotoPlaces, -1 until a photo is centred.
        /// </summary>
        protected int m_currentSelected = -1;
        protected List<EVRONIAUserPhotoCell> m_PhotoPlaces;
        protected VELDETOUser m_user;
        /// <summary>
        /// When true, sceneCreate opens no layout wait indicator before requesting the list.
        /// </summary>
        public bool m_modal = false;
        [SerializeField] protected Text m_prev;
        [SerializeField] protected Text m_next;
        



        [SerializeField] protected Text m_add;
        [SerializeField] protected Text m_del;

        /// <summary>
        /// Closes every modal and sets the game center's m_skip flag; no photo is taken here.
        /// </summary>
        public void take()
        {
            LGApplication.app().modalmanager().modalHideAll();
            LGApplication.app().gameCenter().m_skip = true;
        }
        public void add()
        {
            LGApplication.app().modalmanager().modalHideAll();
            // Handlers are signed before the picker opens. onImageNotPicked and the end of
            // onImagePicked unsign both.
            eventSign("/event/user/camera/take", onImagePicked);
            eventSign("/event/user/camera/close", onImageNotPicked);
            LGApplication.app().gameCenter().m_skip = true;
            // The event name passed here is the one onImagePicked listens on.
            SELSALIO.Common.Media.LGMedia.uploadPhoto("/event/user/camera/take", 0);

        }
        /// <summary>
        /// Does nothing unless m_currentSelected, set by a centred photo, is inside the list. The
        /// wait indicator shows only when a request was actually sent, and onPhotoDel hides it.
        /// </summary>
        public void del()
        {
            if (m_currentSelected < 0 || m_currentSelected >= m_user.m_photoList.Count) return;
            string s = LGApplication.app().session().photoUrlDel(((long)m_user.m_photoList[m_currentSelected].m_id).ToString());

            if ((s == null) || (s.Length == 0)) return;
            // onPhotoDel reads m_currentSelected when the reply arrives, not when the request was
            // sent.
            LGApplication.app().session().httpSend(s, onPhotoDel);

            LGApplication.app().modalmanager().modalHideAll();
            m_layout.waitShow("wait.Waiting");
        }
        /// <summary>
        /// Only closes the open modals.
        /// </summary>
        public void save()
        {
            LGApplication.app().modalmanager().modalHideAll();
        }
        private void onImagePicked(LGEvent e)
        {
            logMsg("<color=green><b>onImagePicked</b></color>");
            // Data that is not a Texture2D skips the upload but still unsigns both handlers.
            Texture2D texture = (e.m_data) as Texture2D;
            if (texture != null)
            {
                string s = LGApplication.app().session().photoUrlUpload();
                if ((s == null) || (s.Length == 0)) return;
                LGImage lgIm = LGImage.imageEmpty();
                lgIm.imageSet(texture);
                // onPhotoUpload hides this modal wait indicator before it checks the result.
                LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
                lgIm.toHttp(s, onPhotoUpload, false);
            }
            eventUnsign("/event/user/camera/take", onImagePicked);
            eventUnsign("/event/user/camera/close", onImageNotPicked);



        }
        private void onImageNotPicked(LGEvent e)
        {
            logMsg("<color=green><b>onImageNotPicked</b></color>");
            eventUnsign("/event/user/camera/take", onImagePicked);
            eventUnsign("/event/user/camera/close", onImageNotPicked);
        }
        public void onPhotoUpload(LGEvent e)
        {
            // Both wait indicators are hidden first, so they close on error too.
            LGApplication.app().modalmanager().modalWaitHide(false);
            this.m_layout.waitHide();


            LGImage lgim = (e.m_data) as LGImage;
            // Unsigned before the error check, so a failed upload also stops listening.
            eventUnsign(lgim.eventImageUploaded, onPhotoUpload);



            if (e.isError())
            {
                // On error the error scene opens, and the model and cells stay unchanged.
                LGApplication.app().navigator().gotoScene("LGSError", LGError.errorUserPhotoUpload);
                return;
            }
            VELDETOUserPhoto lgPhoto = VELDETOUserPhoto.lgPhoto(lgim.id(), lgim.url());
            lgPhoto.m_storage = LGApplication.app().storage();
            lgPhoto.m_user = m_user;
            // The model, the cell list and the sibling order all take the new photo at index 0,
            // which keeps them aligned.
            m_user.photoAdd(lgPhoto, 0);
            EVRONIAUserPhotoCell uc = UserPhotoCellPrefab.instantiate<EVRONIAUserPhotoCell>(UserPhotoCellPlace);
            m_PhotoPlaces.Insert(0, uc);
            uc.transform.SetAsFirstSibling();
            // The counter then reads 1/N, e.g. 1/4 after a fourth photo.
            onCenterPhoto(0);
            (Glg.transform as RectTransform).position = new Vector3(0f, 0f, 0f);

            (Glg.transform as RectTransform).offsetMax = new Vector2((Glg.transform as RectTransform).offsetMax.x, 0f);
            (Glg.transform as RectTransform).offsetMin = new Vector2((Glg.transform as RectTransform).offsetMin.x, 0f);

        }
        public void onPhotoDel(LGEvent e)
        {
            // Hidden before the error check, so a failed delete also closes the indicator.
            this.m_layout.waitHide();
            if (e.isError())
            {
                return;
            }
            // The model entry and the cell are removed at one index, keeping the two lists
            // aligned.
            m_user.photoDel(m_currentSelected);
            m_PhotoPlaces[m_currentSelected].gameObject.SetActive(false);
            Destroy(m_PhotoPlaces[m_currentSelected].gameObject);
            m_PhotoPlaces.RemoveAt(m_currentSelected);

            // With 3 photos, deleting index 0 re-centres index 0, now the former second photo.
            // Deleting index 2 centres index 1. Deleting the last remaining photo shows 0/0 and
            // the empty text.
            if (m_currentSelected < m_PhotoPlaces.Count)
            {
                onCenterPhoto(m_currentSelected);
            }
            else
            {
                if (m_PhotoPlaces.Count == 0)
                {
                    m_counter.text = localizable("album.titleAlbum", "Photo ") +"0/0";

                    if (m_empty != null)
                        m_empty.text = localizable("album.empty", "Photo ");
                }
                else
                {
                    onCenterPhoto(m_currentSelected-1);
                }


            }


        }
        public void onCenterPhoto(int nom)
        {
            // Indexes at or past m_photoCount, the list size recorded by sceneCreate or
            // updatePhotos, are ignored.
            if (nom >= m_user.m_photoCount)
            {
                return;
            }



            m_currentSelected = nom;

            EVRONIAUserPhotoCell ch = m_PhotoPlaces[nom];

            ch.setLabel(m_user.m_photoList[nom].m_title);

            ch.DownloadImageFromHttp(m_user.m_photoList[nom].m_url);

            // The counter is 1-based: nom 0 of 3 shows 1/3.
            m_counter.text = localizable("album.titleAlbum", "Photo ") + (nom + 1).ToString() + "/" + (m_user.m_photoList.Count).ToString();

            if (m_empty != null)
            {
                if (m_user.m_photoList.Count == 0)
                {
                    m_empty.text = localizable("album.empty", "Photo ");
                }
                else
                {
                    m_empty.text = "";
                }

            }

        }


        public void onScrollValueChanged(Vector2 vec)
        {


        }
        public void onCenter(GameObject cenObj)
        {

        }
        /// <summary>
        /// Called when every info reply is in, or from onPhotoList when the list is empty. It also
        /// closes the wait indicator that sceneCreate opened.
        /// </summary>
        protected void onReady()
        {
            

            if (m_user.m_photoList.Count > 0)
            {
                onCenterPhoto(0);
            }
            m_layout.waitHide();
        }
        /// <summary>
        /// Info replies counted since the last updatePhotos.
        /// </summary>
        private int photocounter = 0;
        public void onPhotoInfo(LGEvent e)
        {
            VELDETOUserPhoto up = (e.m_data as VELDETOUserPhoto);
            photocounter++;

            // With 4 photos, the fourth reply calls onReady. Only that photo's info event is
            // unsigned here.
            if (photocounter >= m_user.m_photoList.Count)
            {
                onReady();
                eventUnsign(up.eventInfoName(), onPhotoInfo);

            }

        }
        public void updatePhotos(bool clear)
        {
            m_user.m_photoCount = m_user.m_photoList.Count;

            if (clear)
            {
                // Old cells go first so a refetched list leaves no stale cells.
                foreach (var el in m_PhotoPlaces)
                {
                    Destroy(el.gameObject);
                }
                m_PhotoPlaces.Clear();

            }



            for (int i = 0; i < m_user.m_photoList.Count; i++)
            {
                VELDETOUserPhoto photo = m_user.m_photoList[i];
                EVRONIAUserPhotoCell uc = UserPhotoCellPrefab.instantiate<EVRONIAUserPhotoCell>(UserPhotoCellPlace);
                m_PhotoPlaces.Add(uc);

                // Each info reply is counted by onPhotoInfo.
                eventSign(photo.eventInfoName(), onPhotoInfo);
                LGApplication.app().storage().userPhotoInfo(photo.m_id);
            }

            // Counting restarts for this batch.
            photocounter = 0;


        }
        public void onPhotoList(LGEvent e)
        {
            if (e.isError())
            {
                return;
            }
            // An error reply returns before this, leaving the current cells in place.
            updatePhotos(true);
            if (m_user.m_photoList.Count == 0)
            {
                onReady();
            }
            
        }
        public void sceneCreate(VELDETOUser context, EVRONIALayout layout)
        {
            m_layout = layout;
            m_user = context;
            // Set before any cell exists so onCenterPhoto's bound matches the list.
            m_user.m_photoCount = m_user.m_photoList.Count;

            // Shows 1/N when there are photos and 0/0 when there are none, before anything is
            // centred.
            int currentphoto= m_user.m_photoList.Count > 0 ? 1 : 0; ;

            m_counter.text = localizable("album.titleAlbum", "Photo ") + (currentphoto).ToString()+  "/" + (m_user.m_photoList.Count).ToString();

            if (m_empty != null)
            {
                if (m_user.m_photoList.Count == 0)
                {
                    m_empty.text = localizable("album.empty", "Photo ");
                }
                else
                {
                    m_empty.text = "";
                }

            }
            // Optional labels are filled only when assigned.
            if (m_prev)
            {
                m_prev.text = localizable("album.prev", "Photo ");
            }
            if (m_next)
            {
                m_next.text = localizable("album.next", "Photo ");
            }
            
            if (m_add)
            {
                m_add.text = localizable("album.add", "Photo ");
            }

            if (m_del)
            {
                m_del.text = localizable("album.del", "Photo ");
            }



            // This list must exist before updatePhotos or onPhotoList runs.
            m_PhotoPlaces = new List<EVRONIAUserPhotoCell>();
            eventSign(m_user.eventPhotoList, onPhotoList);
            // With m_user.isValid(33) true, the current list is shown without a request or wait
            // indicator. Otherwise storage is asked, and onPhotoList builds the cells.
            if (m_user.isValid(33))
            {
                updatePhotos(false);
                return;
            }
            if(!m_modal)
                m_layout.waitShow("wait.Waiting");
            LGApplication.app().storage().userPhotoList(m_user.m_id);
        }
        /// <summary>
        /// Bilinear resample of a texture into a new pixel array, with sizes taken from the aspect
        /// ratio as traced below.
        /// </summary>
        private Texture2D scaleImage(Texture2D image)
        {
            int newPhotoWidth = 240;
            int newPhotoHeight = 240;
            Texture2D newImage = new Texture2D(newPhotoWidth, newPhotoHeight, TextureFormat.ARGB32, false);

            if (image.width > image.height)
            {
                // Integer division: 300x200 gives 90000/40000 = 2, so width 480; 250x200 gives 1,
                // so the width stays 240.
                newPhotoWidth *= ((image.width*image.width) / (image.height* image.height));
            }
            

            float fImageRatio = image.width / (float)image.height;
            newPhotoWidth = (fImageRatio >= 1.0) ? newPhotoWidth : Mathf.FloorToInt((float)(newPhotoHeight * fImageRatio));
            // Portrait 200x300: the ratio is 0.667, so the width is floor(240*0.667) = 160 and the
            // height 240, doubled below to 320x480.
            newPhotoHeight = (fImageRatio < 1.0) ? newPhotoHeight : Mathf.FloorToInt((float)(newPhotoHeight * fImageRatio));


            newPhotoWidth*=2;
            newPhotoHeight*=2;

            Color[] pix = new Color[newPhotoWidth * newPhotoHeight];
            int i = 0;
            // 1/width and 1/height map target pixels to normalized [0, 1) coordinates for
            // GetPixelBilinear.
            float fWidthRatio = 1.0f / newPhotoWidth;
            float fHeightRatio = 1.0f / newPhotoHeight;
            for (int y = 0; y < newPhotoHeight; y++)
            {
                for (int x = 0; x < newPhotoWidth; x++)
                {
                    // Rows are filled bottom up, left to right, matching the order SetPixels
                    // reads.
                    pix[i] = image.GetPixelBilinear(x * fWidthRatio, y * fHeightRatio);
                    i++;
                }
            }

            newImage.SetPixels(pix);
            newImage.Apply();

            return newImage;
        }
    }
}
