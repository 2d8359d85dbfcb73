/*
 * An album view that pages through a user's photos, with one cell per photo, and lets the user
 * upload or delete them. sceneCreate must run first: it stores the user, fills the labels and
 * creates m_PhotoPlaces. It then either builds cells from the current list or asks storage for the
 * list, whose reply reaches onPhotoList. updatePhotos creates a cell per photo and requests each
 * photo's info. Once enough replies are counted in onPhotoInfo, onReady centres the first photo.
 * m_user.m_photoList and m_PhotoPlaces share indexes, and m_currentSelected, set by onCenterPhoto,
 * is the index that del and onPhotoDel act on.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Common.Photo
{
    public class EVRONIAModalUserPhoto : EVRONIAObject
    {
        [SerializeField] protected GridLayoutGroup Glg;
        [SerializeField] protected EVRONIAObject UserPhotoCellPrefab;
        [SerializeField] protected RectTransform UserPhotoCellPlace;
        [SerializeField] protected EVRONIAPager m_pager;
        [SerializeField] protected Text m_counter;
        [SerializeField] protected Text m_empty;
        /// <summary>
        /// Index of the centred photo in both m_user.m_photoList and m_PhotoPlaces. It stays -1
        /// until onCenterPhoto first runs.
        /// </summary>
        protected int m_currentSelected = -1;
        /// <summary>
        /// Cells in display order. The list is created in sceneCreate, so every method that touches
        /// it needs sceneCreate to have run.
        /// </summary>
        protected List<EVRONIAUserPhotoCell> m_PhotoPlaces;
        protected VELDETOUser m_user;
        [SerializeField] protected Text m_prev;
        [SerializeField] protected Text m_next;



        [SerializeField] protected Text m_add;
        [SerializeField] protected Text m_del;

        public void add()
        {
            // Both handlers are signed before the picker opens. onImageNotPicked and the end of
            // onImagePicked unsign both, so one pick is handled once.
            eventSign("/event/user/camera/take", onImagePicked);
            eventSign("/event/user/camera/close", onImageNotPicked);
            // The event name passed here is the one onImagePicked listens on. onImagePicked reads
            // the picked image from that event's m_data as a Texture2D.
            SELSALIO.Common.Media.LGMedia.uploadPhoto("/event/user/camera/take", 0);

        }
        /// <summary>
        /// Deletes the photo at m_currentSelected; does nothing until a photo has been centred (the
        /// index starts at -1) or when the index is past the list end.
        /// </summary>
        public void del()
        {
            if (m_currentSelected < 0 || m_currentSelected >= m_user.m_photoList.Count) return;
            string s = LGApplication.app().session().photoUrlDel(((long)m_user.m_photoList[m_currentSelected].m_id).ToString());

            // With no URL, no request is sent, so onPhotoDel never runs and nothing changes.
            if ((s == null) || (s.Length == 0)) return;

            LGApplication.app().session().httpSend(s, onPhotoDel);
        }
        private void onImagePicked(LGEvent e)
        {
            logMsg("<color=green><b>onImagePicked</b></color>");
            // Data that is not a Texture2D gives null, which skips the upload but still unsigns
            // both handlers.
            Texture2D texture = (e.m_data) as Texture2D;
            if (texture != null)
            {
                string s = LGApplication.app().session().photoUrlUpload();
                if ((s == null) || (s.Length == 0)) return;
                LGImage lgIm = LGImage.imageEmpty();
                lgIm.imageSet(texture);

                // The upload result arrives in onPhotoUpload, which unsigns itself from the
                // image's upload event.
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
            LGImage lgim = (e.m_data) as LGImage;
            // Unsigning comes before the error check, so a failed upload also stops listening.
            eventUnsign(lgim.eventImageUploaded, onPhotoUpload);



            if (e.isError())
            {
                // On failure the error scene opens, and the model and cells stay as they were.
                LGApplication.app().navigator().gotoScene("LGSError", LGError.errorUserPhotoUpload);
                return;
            }
            VELDETOUserPhoto lgPhoto = VELDETOUserPhoto.lgPhoto(lgim.id(), lgim.url());
            lgPhoto.m_storage = LGApplication.app().storage();
            lgPhoto.m_user = m_user;
            // The new photo goes to index 0 of the model. The matching cell is inserted at 0 and
            // made the first sibling, so model index, list index and on-screen order stay aligned.
            m_user.photoAdd(lgPhoto, 0);
            EVRONIAUserPhotoCell uc = UserPhotoCellPrefab.instantiate<EVRONIAUserPhotoCell>(UserPhotoCellPlace);
            m_PhotoPlaces.Insert(0, uc);
            uc.transform.SetAsFirstSibling();
            // Centring index 0 loads the new image and sets the counter, e.g. 1/4 after a fourth
            // photo.
            onCenterPhoto(0);
            (Glg.transform as RectTransform).position = new Vector3(0f, 0f, 0f);

            (Glg.transform as RectTransform).offsetMax = new Vector2((Glg.transform as RectTransform).offsetMax.x, 0f);
            (Glg.transform as RectTransform).offsetMin = new Vector2((Glg.transform as RectTransform).offsetMin.x, 0f);

        }
        public void onPhotoDel(LGEvent e)
        {
            // A failed delete leaves the model, the cells and m_currentSelected unchanged.
            if (e.isError())
            {
                return;
            }
            // The model entry and the cell are removed at the same index to keep both lists
            // aligned.
            m_user.photoDel(m_currentSelected);
            m_PhotoPlaces[m_currentSelected].gameObject.SetActive(false);
            Destroy(m_PhotoPlaces[m_currentSelected].gameObject);
            m_PhotoPlaces.RemoveAt(m_currentSelected);

            // With 3 photos, deleting index 0 re-centres index 0, which is now the former second
            // photo. Deleting index 2 leaves 2 not < 2, so index 1 is centred. Deleting the only
            // photo shows 0/0.
            if (m_currentSelected < m_PhotoPlaces.Count)
            {
                onCenterPhoto(m_currentSelected);
            }
            else
            {
                if (m_PhotoPlaces.Count == 0)
                {
                    m_counter.text = localizable("album.titleAlbum", "Photo ") + "0/0";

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
            // Indexes at or past m_photoCount are ignored. sceneCreate and updatePhotos set that
            // value from the list size.
            if (nom >= m_user.m_photoCount)
            {
                return;
            }



            m_currentSelected = nom;

            EVRONIAUserPhotoCell ch = m_PhotoPlaces[nom];

            ch.setLabel(m_user.m_photoList[nom].m_title);

            ch.DownloadImageFromHttp(m_user.m_photoList[nom].m_url);

            // The counter is 1-based: nom 2 in a list of 5 shows 3/5.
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
        protected void onReady()
        {


            if (m_user.m_photoList.Count > 0)
            {
                onCenterPhoto(0);
            }
        }
        private int photocounter = 0;
        public void onPhotoInfo(LGEvent e)
        {
            VELDETOUserPhoto up = (e.m_data as VELDETOUserPhoto);
            photocounter++;

            // With 3 photos, the third reply calls onReady. Only the info event of the photo whose
            // reply reached the count is unsigned here.
            if (photocounter >= m_user.m_photoList.Count)
            {
                onReady();
                eventUnsign(up.eventInfoName(), onPhotoInfo);

            }

        }
        public void updatePhotos(bool clear)
        {
            m_user.m_photoCount = m_user.m_photoList.Count;

            // With clear set, old cells are destroyed first so a refetched list does not sit next
            // to stale cells.
            if (clear)
            {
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

                // Each photo's info reply is counted by onPhotoInfo.
                eventSign(photo.eventInfoName(), onPhotoInfo);
                LGApplication.app().storage().userPhotoInfo(photo.m_id);
            }

            // Counting restarts for this batch of requests.
            photocounter = 0;


        }
        public void onPhotoList(LGEvent e)
        {
            if (e.isError())
            {
                return;
            }
            updatePhotos(true);


        }
        public void sceneCreate(VELDETOUser context)
        {
            m_user = context;
            m_user.m_photoCount = m_user.m_photoList.Count;

            // Before anything is centred, the counter shows 1/N when there are photos and 0/0 when
            // there are none.
            int currentphoto = m_user.m_photoList.Count > 0 ? 1 : 0; ;

            m_counter.text = localizable("album.titleAlbum", "Photo ") + (currentphoto).ToString() + "/" + (m_user.m_photoList.Count).ToString();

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
            // These labels are optional; each is filled only when assigned in the Inspector.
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
            // When m_user.isValid(33) holds, the current list is used without clearing or a
            // request. Otherwise storage is asked, and onPhotoList builds the cells.
            if (m_user.isValid(33))
            {
                updatePhotos(false);
                return;
            }
            LGApplication.app().storage().userPhotoList(m_user.m_id);
        }
        private Texture2D scaleImage(Texture2D image)
        {
            int newPhotoWidth = 240;
            int newPhotoHeight = 240;
            Texture2D newImage = new Texture2D(newPhotoWidth, newPhotoHeight, TextureFormat.ARGB32, false);

            if (image.width > image.height)
            {
                // Integer division here: 300x200 gives 90000/40000 = 2, so the width becomes 480;
                // 250x200 gives 1, so the width stays 240.
                newPhotoWidth *= ((image.width * image.width) / (image.height * image.height));
            }


            // Continuing 300x200: the ratio is 1.5, so the width stays 480 and the height becomes
            // floor(240*1.5) = 360. Doubling below gives 960x720.
            float fImageRatio = image.width / (float)image.height;
            newPhotoWidth = (fImageRatio >= 1.0) ? newPhotoWidth : Mathf.FloorToInt((float)(newPhotoHeight * fImageRatio));
            newPhotoHeight = (fImageRatio < 1.0) ? newPhotoHeight : Mathf.FloorToInt((float)(newPhotoHeight * fImageRatio));


            newPhotoWidth *= 2;
            newPhotoHeight *= 2;

            Color[] pix = new Color[newPhotoWidth * newPhotoHeight];
            int i = 0;
            // These steps map each target pixel to normalized coordinates in [0, 1) for
            // GetPixelBilinear.
            float fWidthRatio = 1.0f / newPhotoWidth;
            float fHeightRatio = 1.0f / newPhotoHeight;
            for (int y = 0; y < newPhotoHeight; y++)
            {
                for (int x = 0; x < newPhotoWidth; x++)
                {
                    // Pixels are filled left to right, bottom row first, the order SetPixels reads
                    // them.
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
