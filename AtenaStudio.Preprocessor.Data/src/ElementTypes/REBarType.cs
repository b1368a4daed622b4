/*
 * Defines the reinforcing bar element type: a curve-targeted element type described by a profile
 * diameter, a profile count, a subtype and a bar surface. Setting the diameter derives the profile
 * area. Changing the diameter or the count triggers the cross-section recalculation and a
 * BaseParameters notification. Bar rule and default tables are added after the base ones, and
 * copy, clone and serialization hand the shared work to the base class.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    [SerializeName("ReinforcingBarType")]
    [ClassDisplayString("Reinforcing bar type")]
    public sealed class REBarType : RECurveType, ISerializableObject
    {
        private double _profileDiameter;

        private int _numProfiles;

        private REBarSubtype _subtype;

        private REBarSurface _barSurface;

        //Constructor
        public REBarType() : base(REMainType.BarType, ElementGeometryType.GeometryCable)
        {
            this.TargetGmType = GmObjectType.Curve;
        }

        public REBarType(REBarSubtype subtype, string name = null) : base(REMainType.BarType, ElementGeometryType.GeometryCable, name)
        {
            this.TargetGmType = GmObjectType.Curve;
            _subtype = subtype;
        }

        public REBarType(REBarType reBarType, CloneTypes cloneType) : base(reBarType, cloneType)
        {
            // ProfileArea is copied through its property, but diameter and count go straight into
            // the fields, so their setters do not recompute or notify during cloning.
            ProfileArea = reBarType.ProfileArea;
            _numProfiles = reBarType.NumProfiles;
            _profileDiameter = reBarType.ProfileDiameter;
            _subtype = reBarType._subtype;
            _barSurface = reBarType._barSurface;
        }

        public override double ProfileArea
        {
            get;
            set;
        }

        public override double ProfileDiameter
        {
            get => _profileDiameter;
            set
            {
                // Work happens only when SetProperty reports a change. Example: a diameter of 0.02
                // gives radius 0.01 and ProfileArea π × 0.0001 ≈ 3.14e-4, which is set before the
                // recalculation runs.
                if (SetProperty(ref _profileDiameter, value))
                {
                    double radius = value / 2;
                    ProfileArea = Math.PI * radius * radius;

                    // update cross section area and perimeter as needed
                    CalculateCrossSectionAreaAndPerimeter();

                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        public override int NumProfiles
        {
            get => _numProfiles;
            set
            {
                // Count changes get the same recalculation and BaseParameters notification as
                // diameter changes; an equal value does nothing.
                if (value != _numProfiles)
                {
                    SetProperty(ref _numProfiles, value);
                    CalculateCrossSectionAreaAndPerimeter();
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        public REBarSubtype Subtype
        {
            get => _subtype;
            set
            {
                // SubtypeString is derived from the subtype, so its listeners are told only on an
                // actual change.
                if (SetProperty(ref _subtype, value))
                {
                    RaisePropertyChanged(() => SubtypeString);
                }
            }
        }

        public override int SubtypeInt => (int)Subtype;

        public REBarSurface BarSurface
        {
            get => this._barSurface;
            set
            {
                SetProperty(ref this._barSurface, value);
            }
        }

        public override string SubtypeString => AttributeHelper.GetFieldDisplayString(_subtype.GetType(), _subtype.ToString());

        protected override void SetRules()
        {
            base.SetRules();
            // Bar rules are added after the base rules, which base.SetRules fills first.
            _rules.Append(RETypeConstants.RulesBar);
        }

        protected override void SetDefault()
        {
            base.SetDefault();
            this.SetDefaultValues(RETypeConstants.DefaultValuesBar);
        }

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            // ProfileDiameter is assigned after ProfileArea, so when the diameter changes, the
            // target's setter replaces the copied area with one computed from the diameter.
            // _subtype is written to the field, bypassing the Subtype setter and its notification.
            if (elType is REBarType)
            {
                (elType as REBarType).ProfileArea = this.ProfileArea;
                (elType as REBarType).ProfileDiameter = this.ProfileDiameter;
                (elType as REBarType)._subtype = this._subtype;
                (elType as REBarType).BarSurface = this.BarSurface;
            }

            // call base class
            base.CopyPropertiesTo(elType, stamp);
        }

        public override void Serialize(XmlWriter writer)
        {
            var customAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            // The element name comes from the runtime type's SerializeName attribute, so the base
            // content is nested inside a ReinforcingBarType element.
            writer.WriteStartElement(customAttribute.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }

        public static REBarType DeserializeFromProject(XElement element)
        {
            // A defaulted instance from the parameterless constructor is overwritten by
            // DeserializeFrom.
            REBarType reBarType = new REBarType();
            reBarType.DeserializeFrom(element);
            return reBarType;
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
        }

        public override ElementType CreateClone(CloneTypes type)
        {
            return new REBarType(this, type);
        }
    }
}
