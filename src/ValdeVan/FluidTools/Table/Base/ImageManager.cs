/*
 * Manages the images shown in table cells. It keeps images embedded under string identifiers, each
 * optionally remembering the file path it came from, and a cache of scaled bitmaps keyed by
 * resource identifier or file path. GetImage resolves a CellImage from the embedded store or from
 * disk, scales it with the cell's size mode and caches the result, handing back clones so callers
 * own their copies. ChangeToEmbeddedImage moves a file-based image into the store, and
 * AppendEmbeddedImages and LoadEmbeddedImages write and read that store as base64 "binary" XML
 * elements. Most public methods catch exceptions, trace them and return null, false or an empty
 * value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.Table.Base
{
	public class ImageManager
	{
		/// <summary>
		/// Holds one embedded image; FileReference is the file path it was embedded from, or ""
		/// when it came from XML or the public insert, and lets ChangeToEmbeddedImage reuse an
		/// entry for the same path.
		/// </summary>
		private class EmbeddedImageEntry : IDisposable
		{
			public string FileReference { get; set; }

			public Image Image { get; set; }

			public void Dispose()
			{
				if (Image != null)
				{
					Image.Dispose();
					Image = null;
				}
			}
		}

		/// <summary>
		/// Holds one cached scaled bitmap; OriginalSize is kept so a later request can recompute
		/// the target size, and Image is reused only when that size equals CachedSize.
		/// </summary>
		private class ScaledImageCacheEntry : IDisposable
		{
			public Size OriginalSize { get; set; }

			public Size CachedSize { get; set; }

			public Bitmap Image { get; set; }

			public void Dispose()
			{
				if (Image != null)
				{
					Image.Dispose();
					Image = null;
				}
			}
		}

		private static class XmlTags
		{
			public const string Binary = "binary";

			public const string Ident = "ident";

			public const string Size = "size";
		}

		private bool m_Disposed;

		/// <summary>
		/// Images larger than this in either dimension are zoomed down before ChangeToEmbeddedImage
		/// embeds them.
		/// </summary>
		private readonly Size m_MaximumSizeForEmbeddedImages = new Size(1000, 1000);

		/// <summary>
		/// Keys are identifiers such as "bin1"; the entries own their images, which Clear disposes.
		/// </summary>
		private readonly Dictionary<string, EmbeddedImageEntry> m_EmbeddedImages = new Dictionary<string, EmbeddedImageEntry>();

		/// <summary>
		/// Keys come from GetIdentifier: the resource identifier for embedded images and the file
		/// path otherwise, so both kinds share one dictionary.
		/// </summary>
		private readonly Dictionary<string, ScaledImageCacheEntry> m_ImageCache = new Dictionary<string, ScaledImageCacheEntry>();

		public ImageManager()
		{
		}

		/// <summary>
		/// Copies only the embedded images, each cloned so the two managers never share an Image.
		/// The scaled cache starts empty and file references are not carried over. An exception
		/// stops the copy and leaves the entries copied so far.
		/// </summary>
		protected ImageManager(ImageManager imageManager)
		{
			try
			{
				foreach (KeyValuePair<string, EmbeddedImageEntry> embeddedImage in imageManager.m_EmbeddedImages)
				{
					InsertEmbeddedImage((Image)embeddedImage.Value.Image.Clone(), embeddedImage.Key);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.ctor(ImageManager): " + ex.Message);
			}
		}

		public ImageManager CreateCopy()
		{
			ImageManager result = new ImageManager(this);
			return result;
		}

		/// <summary>
		/// Returns an unscaled image that the caller owns: a clone of the embedded image, or a
		/// fresh load from disk. An unknown resource identifier makes the Clone call throw, which
		/// the catch turns into null; a missing file also yields null.
		/// </summary>
		public Image GetImage(CellImage cellImage)
		{
			try
			{
				if (cellImage == null)
				{
					return null;
				}
				if (cellImage.IsResource)
				{
					return (Image)GetEmbeddedImage(cellImage.ResourceIdent).Clone();
				}
				if (File.Exists(cellImage.FilePath))
				{
					return Image.FromFile(cellImage.FilePath);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.GetImage: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Returns an image scaled for maxSize, or a red error image when nothing can be loaded. It
		/// returns null only for an empty maxSize or an exception.
		/// </summary>
		public Image GetImage(CellImage cellImage, Size maxSize)
		{
			try
			{
				if (maxSize.IsEmpty)
				{
					return null;
				}
				if (cellImage == null)
				{
					return GetErrorImage(maxSize);
				}
				// The cache is checked first. A hit counts only if the size the cell's size mode
				// computes now matches the cached size, so a resized cell forces a rescale that
				// replaces the entry.
				string identifier = GetIdentifier(cellImage);
				if (!string.IsNullOrEmpty(identifier) && m_ImageCache.ContainsKey(identifier))
				{
					Size originalSize = m_ImageCache[identifier].OriginalSize;
					Size size = cellImage.SizeMode.CalculateImageSize(originalSize, maxSize);
					if (m_ImageCache[identifier].CachedSize == size)
					{
						return (Bitmap)m_ImageCache[identifier].Image.Clone();
					}
				}
				if (cellImage.IsResource)
				{
					Image embeddedImage = GetEmbeddedImage(cellImage.ResourceIdent);
					if (embeddedImage == null)
					{
						return GetErrorImage(maxSize);
					}
					return ScaleImageForCacheAndReturnClonedImage(cellImage, embeddedImage, maxSize, cellImage.SizeMode);
				}
				if (File.Exists(cellImage.FilePath))
				{
					// The loaded file is disposed after scaling, so only the scaled bitmap
					// survives, in the cache.
					using (Image originalImage = Image.FromFile(cellImage.FilePath))
					{
						return ScaleImageForCacheAndReturnClonedImage(cellImage, originalImage, maxSize, cellImage.SizeMode);
					}
				}
				return GetErrorImage(maxSize);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.GetImage: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Converts a file-based cell image into an embedded one and points the cell at its
		/// identifier. It returns true if the cell already was embedded or now is.
		/// </summary>
		public bool ChangeToEmbeddedImage(CellImage cellImage)
		{
			try
			{
				if (cellImage == null)
				{
					return false;
				}
				if (cellImage.IsResource)
				{
					return true;
				}
				if (string.IsNullOrEmpty(cellImage.FilePath))
				{
					return false;
				}
				// A file already embedded under the same path is reused, so embedding one file
				// twice yields one entry.
				foreach (KeyValuePair<string, EmbeddedImageEntry> embeddedImage in m_EmbeddedImages)
				{
					if (string.Equals(cellImage.FilePath, embeddedImage.Value.FileReference))
					{
						cellImage.ResourceIdent = embeddedImage.Key;
						cellImage.IsResource = true;
						return true;
					}
				}
				if (!File.Exists(cellImage.FilePath))
				{
					return false;
				}
				string text = FindUnusedIdentifier();
				// The file's byte length is the baseline that the re-encoded versions must beat.
				long length = new FileInfo(cellImage.FilePath).Length;
				using (Image image = Image.FromFile(cellImage.FilePath))
				{
					// Oversized images are zoomed into 1000x1000, which also leaves that scaled
					// copy in the cache under the file path. Smaller images are cloned, so image2
					// can be disposed either way.
					Image image2 = ((image.Size.Width > m_MaximumSizeForEmbeddedImages.Width || image.Size.Height > m_MaximumSizeForEmbeddedImages.Height) ? ScaleImageForCacheAndReturnClonedImage(cellImage, image, m_MaximumSizeForEmbeddedImages, ImageAlignment.Zoom) : ((Image)image.Clone()));
					long streamSize;
					// Both encodings are tried, and either stream may come back null if saving
					// fails.
					MemoryStream jpegStream = SaveToMemoryStream(image2, ImageFormat.Jpeg, out streamSize);
					long streamSize2;
					MemoryStream pngStream = SaveToMemoryStream(image2, ImageFormat.Png, out streamSize2);
					image2.Dispose();
					image2 = null;
					// If the original file is the smallest, the unscaled image as loaded from the
					// file is cloned and embedded.
					Image value = SelectImageWithSmallestStreamSize(image, length, jpegStream, streamSize, pngStream, streamSize2);
					InsertEmbeddedImage(value, text, cellImage.FilePath);
				}
				cellImage.ResourceIdent = text;
				cellImage.IsResource = true;
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.ChangeToEmbeddedImage: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Encodes the image into a new stream at quality 100 and reports the bytes written through
		/// streamSize. On failure it returns null with streamSize 0. The stream is left positioned
		/// at its end.
		/// </summary>
		protected virtual MemoryStream SaveToMemoryStream(Image image, ImageFormat imageFormat, out long streamSize)
		{
			streamSize = 0L;
			try
			{
				MemoryStream memoryStream = new MemoryStream();
				EncoderParameters encoderParameters = new EncoderParameters(1);
				encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, 100L);
				image.Save(memoryStream, GetImageCodecInfo(imageFormat), encoderParameters);
				streamSize = memoryStream.Position;
				return memoryStream;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.SaveToTempFile: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Picks the smallest of the original file and the two encodings by byte count. The
		/// original wins only when it is strictly smaller than every available encoding, and PNG
		/// wins ties with JPEG. For example, original 50000, JPEG 40000 and PNG 120000 gives JPEG.
		/// The losing streams are disposed, but the winning one stays open because an Image from
		/// Image.FromStream needs its stream.
		/// </summary>
		private static Image SelectImageWithSmallestStreamSize(Image originalImage, long originalImageSize, MemoryStream jpegFile, long jpegLength, MemoryStream pngFile, long pngLength)
		{
			if (jpegFile == null && pngFile == null)
			{
				return (Image)originalImage.Clone();
			}
			// Rewinds the streams so Image.FromStream reads from the start, since saving left each
			// position at the end.
			if (jpegFile != null) jpegFile.Position = 0L;
			if (pngFile != null) pngFile.Position = 0L;
			if (jpegFile == null)
			{
				if (originalImageSize < pngLength)
				{
					Image result = (Image)originalImage.Clone();
					pngFile.Dispose();
					return result;
				}
				return Image.FromStream(pngFile);
			}
			if (pngFile == null)
			{
				if (originalImageSize < jpegLength)
				{
					Image result = (Image)originalImage.Clone();
					jpegFile.Dispose();
					return result;
				}
				return Image.FromStream(jpegFile);
			}
			if (originalImageSize < pngLength && originalImageSize < jpegLength)
			{
				Image result = (Image)originalImage.Clone();
				pngFile.Dispose();
				jpegFile.Dispose();
				return result;
			}
			if (jpegLength < pngLength)
			{
				Image result = Image.FromStream(jpegFile);
				pngFile.Dispose();
				return result;
			}
			Image result2 = Image.FromStream(pngFile);
			jpegFile.Dispose();
			return result2;
		}

		/// <summary>
		/// Stores the image under the identifier with no file reference, replacing any entry with
		/// that key. A null image or an empty identifier is ignored. The manager takes ownership of
		/// the image.
		/// </summary>
		public void InsertEmbeddedImage(Image image, string identifier)
		{
			try
			{
				if (image == null)
				{
					return;
				}
				if (string.IsNullOrEmpty(identifier))
				{
					return;
				}
				InsertEmbeddedImage(image, identifier, "");
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.InsertEmbeddedImage: " + ex.Message);
			}
		}

		/// <summary>
		/// Switches the cell back to its file path when one is still known, and keeps the embedded
		/// entry in the store. It returns true if the cell already referenced a file.
		/// </summary>
		public bool ChangeToFileReferenceImage(CellImage cellImage)
		{
			try
			{
				if (cellImage == null)
				{
					return false;
				}
				if (!cellImage.IsResource)
				{
					return true;
				}
				if (string.IsNullOrEmpty(cellImage.FilePath))
				{
					return false;
				}
				cellImage.IsResource = false;
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.ChangeToFileReferenceImage: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// With a null list every embedded image is written. Otherwise only the listed identifiers
		/// that exist are written, in list order, and unknown ones are skipped.
		/// </summary>
		public void AppendEmbeddedImages(XmlNode node, string[] identifierList)
		{
			try
			{
				if (identifierList == null)
				{
					foreach (KeyValuePair<string, EmbeddedImageEntry> embeddedImage in m_EmbeddedImages)
					{
						AppendEmbeddedImage(node, embeddedImage.Key, embeddedImage.Value);
					}
					return;
				}
				string[] array = identifierList;
				foreach (string text in array)
				{
					if (m_EmbeddedImages.ContainsKey(text))
					{
						AppendEmbeddedImage(node, text, m_EmbeddedImages[text]);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.AppendEmbeddedImages(XmlNode): " + ex.Message);
			}
		}

		public void AppendEmbeddedImages(XmlWriter writer, string[] identifierList)
		{
			try
			{
				if (identifierList == null)
				{
					foreach (KeyValuePair<string, EmbeddedImageEntry> embeddedImage in m_EmbeddedImages)
					{
						AppendEmbeddedImage(writer, embeddedImage.Key, embeddedImage.Value);
					}
					return;
				}
				string[] array = identifierList;
				foreach (string text in array)
				{
					if (m_EmbeddedImages.ContainsKey(text))
					{
						AppendEmbeddedImage(writer, text, m_EmbeddedImages[text]);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.AppendEmbeddedImages(XmlWriter): " + ex.Message);
			}
		}

		/// <summary>
		/// Reads each child "binary" element, decodes its base64 text and stores the image under
		/// its "ident" attribute. Identifiers already present keep their current image. Elements
		/// whose ident reads as empty, or whose data does not decode, are dropped by
		/// InsertEmbeddedImage's empty and null checks. It returns true even when some elements
		/// were skipped.
		/// </summary>
		public bool LoadEmbeddedImages(XmlNode node)
		{
			try
			{
				if (node == null || node.OwnerDocument == null)
				{
					return false;
				}
				XmlNodeList xmlNodeList = node.SelectNodes("binary");
				foreach (XmlNode item in xmlNodeList)
				{
					string attributeAsString = item.GetAttributeAsString("ident", "");
					if (!m_EmbeddedImages.ContainsKey(attributeAsString))
					{
						string base64Data = item.InnerXml;
						Image newImage = ImageFromBase64String(base64Data);
						InsertEmbeddedImage(newImage, attributeAsString, "");
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.LoadEmbeddedImages: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Disposes every embedded and cached image before emptying both dictionaries.
		/// </summary>
		public void Clear()
		{
			try
			{
				foreach (EmbeddedImageEntry value2 in m_EmbeddedImages.Values)
				{
					value2.Dispose();
				}
				m_EmbeddedImages.Clear();
				foreach (ScaledImageCacheEntry value in m_ImageCache.Values)
				{
					value.Dispose();
				}
				m_ImageCache.Clear();
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.Clear: " + ex.Message);
			}
		}

		/// <summary>
		/// Looks the identifier up in the embedded store first, then among the cached original
		/// sizes, and applies the size mode to that size. It returns a 0x0 size when the identifier
		/// is empty or unknown.
		/// </summary>
		public Size CalculateEffectiveImageSize(string identifier, Size maxSize, ImageAlignment sizeMode)
		{
			try
			{
				if (!string.IsNullOrEmpty(identifier))
				{
					Size size = Size.Empty;
					if (m_EmbeddedImages.ContainsKey(identifier))
					{
						size = m_EmbeddedImages[identifier].Image.Size;
					}
					else if (m_ImageCache.ContainsKey(identifier))
					{
						size = m_ImageCache[identifier].OriginalSize;
					}
					if (!size.IsEmpty)
					{
						return sizeMode.CalculateImageSize(size, maxSize);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.CalculateEffectiveImageSize: " + ex.Message);
			}
			return default(Size);
		}

		/// <summary>
		/// Returns the stored instance itself, not a copy, so callers must clone it before handing
		/// it out. It returns null when the identifier is not present.
		/// </summary>
		private Image GetEmbeddedImage(string internalIdentifierForEmbeddedImages)
		{
			try
			{
				if (m_EmbeddedImages.ContainsKey(internalIdentifierForEmbeddedImages))
				{
					return m_EmbeddedImages[internalIdentifierForEmbeddedImages].Image;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.GetEmbeddedImage: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Replacing the image under an identifier also drops and disposes its cached scaled
		/// version, so GetImage cannot serve a bitmap made from the old image.
		/// </summary>
		private void InsertEmbeddedImage(Image image, string identifier, string oldFileReference)
		{
			try
			{
				if (image == null)
				{
					return;
				}
				if (string.IsNullOrEmpty(identifier))
				{
					return;
				}
				if (m_ImageCache.ContainsKey(identifier))
				{
					m_ImageCache[identifier].Dispose();
					m_ImageCache.Remove(identifier);
				}
				m_EmbeddedImages[identifier] = new EmbeddedImageEntry
				{
					Image = image,
					FileReference = oldFileReference
				};
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.InsertEmbeddedImage: " + ex.Message);
			}
		}

		/// <summary>
		/// Writes one "binary" element with the ident, the encoded byte count as "size", and the
		/// base64 text. Nothing is written when the node has no owner document.
		/// </summary>
		private void AppendEmbeddedImage(XmlNode node, string identifier, EmbeddedImageEntry embeddedImageEntry)
		{
			try
			{
				if (node == null || node.OwnerDocument == null)
				{
					return;
				}
				long str;
				string innerText = ImageToBase64String(embeddedImageEntry.Image, out str);
				XmlElement xmlElement = node.OwnerDocument.CreateElement("binary");
				xmlElement.AddAttribute("ident", identifier);
				xmlElement.AddAttribute("size", (double)str);
				xmlElement.AppendChild(node.OwnerDocument.CreateTextNode(innerText));
				node.AppendChild(xmlElement);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.AppendEmbeddedImage(XmlNode): " + ex.Message);
			}
		}

		/// <summary>
		/// Streaming variant of the XmlNode overload: the image is encoded once to memory and then
		/// written as base64 in 1000-byte chunks. The loop stops after the first read that returns
		/// less than a full buffer, which includes a final zero-length read when the length is an
		/// exact multiple of 1000.
		/// </summary>
		private void AppendEmbeddedImage(XmlWriter writer, string identifier, EmbeddedImageEntry embeddedImageEntry)
		{
			try
			{
				if (embeddedImageEntry.Image == null)
				{
					return;
				}
				writer.WriteStartElement("binary");
				using (MemoryStream memoryStream = new MemoryStream())
				{
					SaveImageToMemoryStream(embeddedImageEntry.Image, memoryStream);
					// The attributes are written before any WriteBase64 call, because XmlWriter
					// cannot add attributes once element content has started.
					writer.WriteAttributeString("ident", identifier);
					writer.WriteAttributeString("size", memoryStream.Length.ToString());
					memoryStream.Position = 0L;
					int num = 1000;
					byte[] buffer = new byte[num];
					int count = 0;
					BinaryReader binaryReader = new BinaryReader(memoryStream);
					do
					{
						count = binaryReader.Read(buffer, 0, num);
						writer.WriteBase64(buffer, 0, count);
					}
					while (num <= count);
				}
				writer.WriteEndElement();
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.AppendEmbeddedImage(XmlWriter): " + ex.Message);
			}
		}

		/// <summary>
		/// Returns the identifier of an entry embedded from fileReference, or embeds the file
		/// unscaled under a new identifier if it exists. It returns null otherwise.
		/// </summary>
		private string GetInternalReference(string fileReference)
		{
			try
			{
				foreach (KeyValuePair<string, EmbeddedImageEntry> embeddedImage in m_EmbeddedImages)
				{
					if (string.Equals(fileReference, embeddedImage.Value.FileReference))
					{
						return embeddedImage.Key;
					}
				}
				if (File.Exists(fileReference))
				{
					string text = FindUnusedIdentifier();
					Image newImage = Image.FromFile(fileReference);
					InsertEmbeddedImage(newImage, text, fileReference);
					return text;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.GetInternalReference: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Scales the original image to the size the size mode computes for maxSize and stores that
		/// bitmap in the cache, disposing any previous entry. It returns a clone, so the caller's
		/// copy and the cached one can be disposed independently. The original image is neither
		/// stored nor disposed here.
		/// </summary>
		private Image ScaleImageForCacheAndReturnClonedImage(CellImage cellImage, Image originalImage, Size maxSize, ImageAlignment sizeMode)
		{
			Size size = originalImage.Size;
			Size size2 = sizeMode.CalculateImageSize(size, maxSize);
			Bitmap bitmap = new Bitmap(originalImage, size2);
			string identifier = GetIdentifier(cellImage);
			if (!string.IsNullOrEmpty(identifier))
			{
				if (m_ImageCache.ContainsKey(identifier))
				{
					m_ImageCache[identifier].Dispose();
				}
				m_ImageCache[identifier] = new ScaledImageCacheEntry
				{
					OriginalSize = size,
					CachedSize = size2,
					Image = bitmap
				};
			}
			return (Bitmap)bitmap.Clone();
		}

		private string GetIdentifier(CellImage cellImage)
		{
			// Embedded images are cached under their resource identifier and file images under
			// their path.
			return cellImage.IsResource ? cellImage.ResourceIdent : cellImage.FilePath;
		}

		/// <summary>
		/// Tries "bin1", "bin2" and so on up to "bin1000", and returns the first one not in the
		/// embedded store; with bin1 and bin2 taken it returns "bin3". If all 1000 are taken, it
		/// uses a random name from Path.GetRandomFileName instead.
		/// </summary>
		private string FindUnusedIdentifier()
		{
			int num = 0;
			bool flag = true;
			string text;
			do
			{
				text = "bin" + ++num;
				flag = !m_EmbeddedImages.ContainsKey(text);
			}
			while (!flag && num < 1000);
			if (flag)
			{
				return text;
			}
			return Path.GetRandomFileName();
		}

		/// <summary>
		/// Draws a red box with both diagonals across a bitmap of the requested size; the -1 keeps
		/// the right and bottom edges inside the bitmap. Sizes are truncated to whole pixels.
		/// </summary>
		private Image GetErrorImage(SizeF size)
		{
			try
			{
				Bitmap bitmap = new Bitmap((int)size.Width, (int)size.Height);
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					using (Pen pen = new Pen(Color.Red))
					{
						graphics.DrawLine(pen, 0f, 0f, size.Width - 1f, size.Height - 1f);
						graphics.DrawLine(pen, size.Width - 1f, 0f, 0f, size.Height - 1f);
						graphics.DrawRectangle(pen, 0f, 0f, size.Width - 1f, size.Height - 1f);
					}
				}
				return bitmap;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ImageManager.GetErrorImage: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Encodes the image through SaveImageToMemoryStream and reports the encoded byte count. It
		/// returns "" with size 0 for a null image or on failure.
		/// </summary>
		private static string ImageToBase64String(Image image, out long streamSize)
		{
			streamSize = 0L;
			if (image == null)
			{
				return "";
			}
			try
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					SaveImageToMemoryStream(image, memoryStream);
					streamSize = memoryStream.Length;
					string result = Convert.ToBase64String(memoryStream.ToArray());
					return result;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in CellImage.ImageToBase64String: " + ex.Message);
			}
			return "";
		}

		private static void SaveImageToMemoryStream(Image image, MemoryStream memory)
		{
			// In-memory bitmaps, BMP and TIFF images are stored as quality-100 JPEG; other images
			// are saved in their own raw format. GDI+ has no encoder for the in-memory bitmap
			// format, so saving such an image in its raw format would fail.
			if (ImageFormat.MemoryBmp.Equals(image.RawFormat) || ImageFormat.Bmp.Equals(image.RawFormat) || ImageFormat.Tiff.Equals(image.RawFormat))
			{
				EncoderParameters encoderParameters = new EncoderParameters(1);
				encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, 100L);
				image.Save(memory, GetImageCodecInfo(ImageFormat.Jpeg), encoderParameters);
			}
			else
			{
				image.Save(memory, image.RawFormat);
			}
		}

		private static ImageCodecInfo GetImageCodecInfo(ImageFormat format)
		{
			// Matches codecs on the format GUID and returns null when no installed codec matches.
			ImageCodecInfo[] imageDecoders = ImageCodecInfo.GetImageDecoders();
			foreach (ImageCodecInfo imageCodecInfo in imageDecoders)
			{
				if (imageCodecInfo.FormatID == format.Guid)
				{
					return imageCodecInfo;
				}
			}
			return null;
		}

		private static Image ImageFromBase64String(string base64Data)
		{
			try
			{
				if (string.IsNullOrEmpty(base64Data))
				{
					return null;
				}
				// The MemoryStream is not disposed, because the returned image keeps reading from
				// it. Empty or invalid data yields null.
				return Image.FromStream(new MemoryStream(Convert.FromBase64String(base64Data)));
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in CellImage.ImageFromBase64String: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Clears the stores once; later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				Clear();
				m_Disposed = true;
			}
		}

		/// <summary>
		/// The finalizer also runs Clear through Dispose(false).
		/// </summary>
		~ImageManager()
		{
			Dispose(disposing: false);
		}
	}
}
