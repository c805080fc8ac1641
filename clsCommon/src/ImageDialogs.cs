/*
 * Two dialogs for pictures kept on licences, permits and bound book receipts. ImageDisplay loads
 * the stored picture when it is shown. Its Change and Remove buttons go through ImageUpload and
 * then Store, which picks the storage call by the container's runtime type and keeps the returned
 * id in imageId. ImageUpload previews a picture loaded from a file and turns OK into Cancel when
 * it holds none.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FIRETypes;

namespace FIRE
{
    /// <summary>
    /// Picks a picture from a file; TheImage is the picture chosen, or the one handed in. With no
    /// picture the dialog ends as cancelled.
    /// </summary>
    public class ImageUpload : Form
    {
        /// <summary>
        /// The preview's Image is the dialog's picture; no other field holds it.
        /// </summary>
        private readonly PictureBox preview = new PictureBox();

        public ImageUpload()
        {
            Text = "Upload Image";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 340);
            preview.SetBounds(10, 10, 400, 280);
            preview.SizeMode = PictureBoxSizeMode.Zoom;
            preview.BorderStyle = BorderStyle.FixedSingle;

            Button browse = new Button { Name = "btnBrowse", Text = "Browse..." };
            browse.SetBounds(10, 305, 90, 25);
            browse.Click += (s, e) => Browse();
            Controls.AddRange(new Control[] { preview, browse });
            StorageTypeSelection.AddButtons(this, "OK", 305);
            // OK with no picture is no upload: the callers store the picture that OK hands back.
            FormClosing += (s, e) =>
            {
                if (DialogResult == DialogResult.OK && TheImage == null)
                    DialogResult = DialogResult.Cancel;
            };
        }

        public Image TheImage
        {
            get { return preview.Image; }
            set { preview.Image = value; }
        }

        private void Browse()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Pictures|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.tif;*.tiff|All files|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The file's image is copied into a new Bitmap and then disposed, because
                    // Image.FromFile keeps the file open until its image is disposed.
                    using (Image file = Image.FromFile(dlg.FileName))
                        TheImage = new Bitmap(file);
                }
            }
        }
    }

    /// <summary>
    /// Shows the stored picture of a licence (FFL), a permit or a bound book entry's receipt at
    /// full size, and changes or removes it. ImageId is the stored picture's id, null when there
    /// is none.
    /// </summary>
    public class ImageDisplay : Form
    {
        private readonly object container;
        private readonly PictureBox picture = new PictureBox();
        private object imageId;

        public ImageDisplay(object Container)
        {
            container = Container;
            // For a licence, an empty ImageId string means no picture and becomes null; permit and
            // receipt ids are taken as they are.
            if (Container is FFL)
                imageId = ((FFL)Container).ImageId.Length > 0 ? ((FFL)Container).ImageId : null;
            else if (Container is Permit)
                imageId = ((Permit)Container).ImageId;
            else if (Container is BoundBookEntry)
                imageId = ((BoundBookEntry)Container).ReceiptImageId;

            Text = "Image";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 520);
            picture.SetBounds(10, 10, 620, 460);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Button change = new Button { Name = "btnChange", Text = "Change...", Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            change.SetBounds(10, 485, 90, 25);
            change.Click += (s, e) => ChangeImage();
            Button remove = new Button { Name = "btnRemove", Text = "Remove", Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            remove.SetBounds(110, 485, 90, 25);
            remove.Click += (s, e) => RemoveImage();
            Button close = new Button { Name = "btnClose", Text = "Close", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            close.SetBounds(555, 485, 75, 25);
            CancelButton = close;
            Controls.AddRange(new Control[] { picture, change, remove, close });
            // The picture loads on Load, so an ImageId set between construction and showing
            // decides what appears.
            Load += (s, e) => picture.Image = imageId == null ? null : Stored(imageId);
        }

        public object ImageId
        {
            get { return imageId; }
            set { imageId = value; }
        }

        private static Storage_Data Storage
        {
            get { return Global.g_CurrentBase.CurrentDataStorage; }
        }

        private Image Stored(object Id)
        {
            // Licence and permit pictures are looked up by the id's string form, receipts by the
            // id object itself.
            if (container is FFL)
                return Storage.fflGetImage(Id.ToString());
            if (container is Permit)
                return Storage.pGetImage(Id.ToString());
            return Storage.bbGetReceiptImage(Id);
        }

        /// <summary>
        /// Stores the picture (null removes it) and returns its id, or null when none is stored.
        /// </summary>
        private object Store(Image NewImage)
        {
            if (container is FFL)
            {
                // A container that is neither an FFL nor a Permit is treated as a BoundBookEntry.
                RowID ffl = ((FFL)container).Id;
                if (NewImage != null)
                    return Storage.fflUpdateImage(ffl, NewImage);
                // When the delete fails, the old id is kept.
                return Storage.fflDeleteImage(ffl) ? null : imageId;
            }
            if (container is Permit)
            {
                object permit = ((Permit)container).Id;
                if (NewImage != null)
                    return Storage.pUpdateImage(permit, NewImage);
                return Storage.pDeleteImage(permit) ? null : imageId;
            }
            RowID entry = ((BoundBookEntry)container).Id;
            // Replacing a receipt passes the old id along with the new picture.
            if (NewImage != null)
                return Storage.bbAddDeleteReceipt(entry, imageId, NewImage);
            return Storage.bbDeleteReceipt(entry, imageId) ? null : imageId;
        }

        public void ChangeImage()
        {
            using (ImageUpload upload = new ImageUpload())
            {
                // The upload opens on the current picture, so pressing OK without browsing stores
                // that picture again.
                upload.TheImage = picture.Image;
                if (upload.ShowDialog(this) == DialogResult.OK)
                {
                    // The id returned by storage replaces imageId before the new picture is shown.
                    imageId = Store(upload.TheImage);
                    picture.Image = upload.TheImage;
                }
            }
        }

        public void RemoveImage()
        {
            imageId = Store(null);
            // The picture is cleared only when Store reports that nothing is stored any more.
            if (imageId == null)
                picture.Image = null;
        }
    }
}
