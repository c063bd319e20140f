/*
 * Describes one sample image: its pixel scale, its camera centre in millimetres and optionally in
 * pixels, the lens ratio, the brightness and an owned list of sampling points. It is saved as a
 * whole through XmlSerializer. WriteXML serializes this instance; ReadXML deserializes a fresh
 * instance and then pulls its values into this one with Copy, so the object keeps its identity and
 * the members it inherits from Node. Copy overwrites every value it handles, including nulls, and
 * rebuilds the sampling point list from new copies.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// 画像区間情報
    /// </summary>
    public class SampleImageInfo : Node
    {
        /// <summary>
        /// 共通情報
        /// </summary>
        public GeneralInfo GeneralInformation { get; set; }

        /// <summary>
        /// 作成日付
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 小領域画像X軸方向の長さ
        /// </summary>
        public double PixelSizeXmm { get; set; }

        /// <summary>
        /// 小領域画像Y軸方向の長さ
        /// </summary>
        public double PixelSizeYmm { get; set; }

        /// <summary>
        /// カメラ中心座標（X軸方向設置位置ｍｍ）
        /// </summary>
        public double CenterX { get; set; }

        /// <summary>
        /// カメラ中心座標（Y軸方向設置位置ｍｍ）
        /// </summary>
        public double CenterY { get; set; }

        /// <summary>
        /// カメラ中心座標（X軸方向設置位置ピクセル）
        /// </summary> 
        public Nullable<double> CenterXInPixels { get; set; }

        /// <summary>
        /// カメラ中心座標（Y軸方向設置位置ピクセル）
        /// </summary>       
        public Nullable<double> CenterYInPixels { get; set; }

        /// <summary>
        /// カメラ中心座標（X軸方向設置位置ピクセル）の該テンプレート（指定済の場合）との差
        /// </summary>            
        public Nullable<double> CenterXOffsetInPixels { get; set; }

        /// <summary>
        /// カメラ中心座標（Y軸方向設置位置ピクセル）の該テンプレート（指定済の場合）との差
        /// </summary>  
        public Nullable<double> CenterYOffsetInPixels { get; set; }

        /// <summary>
        /// 撮影観察光学系倍率（倍）
        /// </summary>
        public string LensRatio { get; set; }

        /// <summary>
        /// ロット番号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 画像の輝度の指標
        /// </summary>
        public double Brightness { get; set; }

        /// <summary>
        /// サンプリング情報のリスト
        /// </summary>
        public List<SamplingPoint> SamplingPoints { get; set; }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public SampleImageInfo()
        {
            // GeneralInformation and SamplingPoints start out non-null because Copy calls into the
            // first and clears the second without checking for null.
            GeneralInformation = new GeneralInfo();
            SamplingPoints = new List<SamplingPoint>();
            // Both pixel sizes default to 1.0 / 100.0 = 0.01, and that value stays in place if
            // nothing sets them later.
            this.PixelSizeXmm = PixelSizeYmm = 1.0 / 100.0;
            LensRatio = null;
            Index = 0;
        }

        #region load & save
        /// <summary>
        /// XMLファイル出力
        /// </summary>       
        public void WriteXML(XmlWriter writer)
        {
            // XmlSerializer relies on the public parameterless constructor above. A new serializer
            // is built on every call.
            XmlSerializer serializer = new XmlSerializer(typeof(SampleImageInfo));
            serializer.Serialize(writer, this);
        }

        /// <summary>
        /// XMLファイル読み込み
        /// </summary>
        public void ReadXML(XmlReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SampleImageInfo));
            // If the reader yields something that is not a SampleImageInfo, the as cast gives null
            // and Copy returns without changing anything.
            SampleImageInfo serObject = serializer.Deserialize(reader) as SampleImageInfo;
            Copy(serObject);
        }        
        #endregion

        /// <summary>
        /// 詳細情報をコピーする
        /// 名称等は含まれない
        /// Project以下でのツリー構造は保持される
        /// </summary>
        /// <param name="cond">他の詳細情報</param>
        public void Copy(SampleImageInfo cond)
        {
            if (cond == null)
            {
                return;
            }

            // GeneralInformation is copied into the existing instance; the instance itself is not
            // replaced.
            this.GeneralInformation.Copy(cond.GeneralInformation);
            this.Date = cond.Date;
            this.PixelSizeXmm = cond.PixelSizeXmm;
            this.PixelSizeYmm = cond.PixelSizeYmm;
            this.CenterX = cond.CenterX;
            this.CenterY = cond.CenterY;
            // The pixel-based centre and offset values are nullable, and they are copied as they
            // are, so a null in the source clears them here.
            this.CenterXInPixels = cond.CenterXInPixels;
            this.CenterYInPixels = cond.CenterYInPixels;
            this.CenterXOffsetInPixels = cond.CenterXOffsetInPixels;
            this.CenterYOffsetInPixels = cond.CenterYOffsetInPixels;
            // LensRatio is assigned directly, including null, so this object never keeps its own
            // old ratio.
            this.LensRatio = cond.LensRatio;
            this.Index = cond.Index;
            this.Brightness = cond.Brightness;

            // Existing points are dropped and each source point is rebuilt as a new SamplingPoint,
            // so the two lists never share point objects. Editing a copied point therefore leaves
            // the source unchanged.
            this.SamplingPoints.Clear();
            foreach (SamplingPoint samplingPoint in cond.SamplingPoints)
            {
                SamplingPoint copiedSamplingPoint = new SamplingPoint();
                copiedSamplingPoint.Copy(samplingPoint);
                this.SamplingPoints.Add(copiedSamplingPoint);
            }         
        }
    }
}
