/*
 * Defines serializable annotation data: Annotations holds four lists, one per kind of mark (text,
 * freehand, rule-of-nine and TBSA), and each mark type carries only plain data such as points,
 * integers, sizes and byte colours. None of these classes derive from Model or raise change
 * notifications, so every setter simply replaces the stored value.
 */
using System;
using System.Collections.Generic;

namespace pelsaZo.Domain
{
    [Serializable]
    public class Annotations
    {
        /// <summary>
        /// Each list starts empty rather than null, so callers can add at once; the setter replaces
        /// the whole list and stores whatever it is given, null included.
        /// </summary>
        private List<TextAnnotation> textAnnotations = new List<TextAnnotation>();
        public List<TextAnnotation> TextAnnotations
        {
            get { return textAnnotations; }
            set { textAnnotations = value; }
        }

        private List<FreehandAnnotation> freehandAnnotations = new List<FreehandAnnotation>();
        public List<FreehandAnnotation> FreehandAnnotations
        {
            get { return freehandAnnotations; }
            set { freehandAnnotations = value; }
        }

        private List<RuleOf9Annotation> ruleOf9Annotations = new List<RuleOf9Annotation>();
        public List<RuleOf9Annotation> RuleOf9Annotations
        {
            get { return ruleOf9Annotations; }
            set { ruleOf9Annotations = value; }
        }

        private List<TBSAAnnotation> tbsaAnnotations = new List<TBSAAnnotation>();
        public List<TBSAAnnotation> TBSAAnnotations
        {
            get { return tbsaAnnotations; }
            set { tbsaAnnotations = value; }
        }

    }

    [Serializable]
    public class TextAnnotation
    {
        public String Text { get; set; }
        /// <summary>
        /// Uses the WPF System.Windows.Point struct, so the location is a pair of doubles.
        /// </summary>
        public System.Windows.Point Location { get; set; }    
    }

    [Serializable]
    public class RuleOf9Annotation
    {
        /// <summary>
        /// BodyPart and DegreeOfBurn are bare integers; nothing here limits their range.
        /// </summary>
        public Int32 BodyPart { get; set; }
        public Int32 DegreeOfBurn { get; set; }
    }
    
    [Serializable]
    public class TBSAAnnotation
    {
        public Int32 BodyPart { get; set; }
        /// <summary>
        /// An array of point arrays, null until assigned; the four byte collections below also
        /// start null, unlike the pre-created collections of FreehandAnnotation.
        /// </summary>
        public System.Windows.Point[][] BurnStrokes { get; set; }
        public System.Collections.ObjectModel.Collection<Byte> ACollection { get; set; }
        public System.Collections.ObjectModel.Collection<Byte> RCollection { get; set; }
        public System.Collections.ObjectModel.Collection<Byte> GCollection { get; set; }
        public System.Collections.ObjectModel.Collection<Byte> BCollection { get; set; }
    }

    [Serializable]
    public class FreehandAnnotation
    {
        public System.Windows.Point[][] BurnStrokes { get; set; }
        /// <summary>
        /// Created empty, like the two colour collections below, so only BurnStrokes needs setting
        /// before use.
        /// </summary>
        private System.Collections.ObjectModel.Collection<System.Windows.Size> thicknessCollection = new System.Collections.ObjectModel.Collection<System.Windows.Size>();
        public System.Collections.ObjectModel.Collection<System.Windows.Size> ThicknessCollection
        {
            get { return thicknessCollection; }
            set { thicknessCollection = value; }
        }

        /// <summary>
        /// Color here resolves to the Color class defined further down in this namespace, not to a
        /// WPF type.
        /// </summary>
        private System.Collections.ObjectModel.Collection<Color> strokeColorCollection = new System.Collections.ObjectModel.Collection<Color>();
        public System.Collections.ObjectModel.Collection<Color> StrokeColorCollection
        {
            get { return strokeColorCollection; }
            set { strokeColorCollection = value; }
        }

        private System.Collections.ObjectModel.Collection<Color> fillColorCollection = new System.Collections.ObjectModel.Collection<Color>();
        public System.Collections.ObjectModel.Collection<Color> FillColorCollection
        {
            get { return fillColorCollection; }
            set { fillColorCollection = value; }
        }
    }

    [Serializable]
    public class Color
    {
        /// <summary>
        /// Each channel is one byte, 0 to 255; the backing fields are named aCollection,
        /// rCollection, gCollection and bCollection but each holds a single byte for Alpha, Red,
        /// Green or Blue.
        /// </summary>
        private byte aCollection;
        public byte Alpha
        {
            get { return aCollection; }
            set { aCollection = value; }
        }

        private byte rCollection;
        public byte Red
        {
            get { return rCollection; }
            set { rCollection = value; }
        }

        private byte gCollection;
        public byte Green
        {
            get { return gCollection; }
            set { gCollection = value; }
        }

        private byte bCollection;
        public byte Blue
        {
            get { return bCollection; }
            set { bCollection = value; }
        }
    }
}
