/*
 * Wraps one contents-outline object, fetched by id from MasterDataManager, behind a single set of
 * margin, unit and masking properties. Every member first checks whether the object is a
 * ContentsOutlineSimObject. If it is, the member reads or writes that object's own properties. If
 * not, the member casts to ContentsOutlineObject and uses its Temp-prefixed counterparts.
 * SetObjectID must run before any other member is used.
 */
namespace LorviZa.ViewModels.Common
{
    using GarvoLio.Data;
    using System.Collections.Generic;
    using LorviZa.Model;
    using LorviZa.Service;
    using IIAController.Controller;

    public class SimAndOnsiteCommonHelp
    {
        /// <summary>
        /// This field is null until SetObjectID assigns it. While it is null, or when it holds an
        /// object of neither outline type, the is-checks fail and "as" yields null. Every property
        /// and GetContentsOutlineTypes then throw NullReferenceException, and only IsSim3D still
        /// returns a value, which is false.
        /// </summary>
        BaseObject baseObject;
        public SimAndOnsiteCommonHelp()
        {
        }

        /// <summary>
        /// The unit type is read from and written to the same place, chosen by the object's runtime
        /// type. On a simulation object a set changes UnitType directly, and otherwise it changes
        /// TempUnitType, leaving any non-Temp value on a ContentsOutlineObject untouched.
        /// </summary>
        public int UnitType
        {
            get
            {
                if(this.baseObject is ContentsOutlineSimObject) 
                { 
                    return (this.baseObject as ContentsOutlineSimObject).UnitType; 
                }
                else
                {
                    // The non-simulation path always uses the Temp properties, so values set
                    // through this class stay separate from the object's non-Temp values.
                    return (this.baseObject as ContentsOutlineObject).TempUnitType;
                }
                
            }
            set
            {
                if (this.baseObject is ContentsOutlineSimObject)
                {
                    (this.baseObject as ContentsOutlineSimObject).UnitType = value;
                }
                else
                {
                    (this.baseObject as ContentsOutlineObject).TempUnitType = value;
                }
            }
        }
        public double MarginSettingPixelHeight
        {
            get
            {
                if (this.baseObject is ContentsOutlineSimObject)
                {
                    return (this.baseObject as ContentsOutlineSimObject).MarginSettingPixelHeight;
                }
                else
                {
                    return (this.baseObject as ContentsOutlineObject).TempMarginSettingPixelHeight;
                }
            }
            set
            {
                if (this.baseObject is ContentsOutlineSimObject)
                {
                    (this.baseObject as ContentsOutlineSimObject).MarginSettingPixelHeight = value;
                }
                else
                {
                    (this.baseObject as ContentsOutlineObject).TempMarginSettingPixelHeight = value;
                }
            }
        }

        public double MarginSettingPixelWidth
        {
            get
            {
                if (this.baseObject is ContentsOutlineSimObject)
                {
                    return (this.baseObject as ContentsOutlineSimObject).MarginSettingPixelWidth;
                }
                else
                {
                    return (this.baseObject as ContentsOutlineObject).TempMarginSettingPixelWidth;
                }
            }
            set 
            {
                if (this.baseObject is ContentsOutlineSimObject)
                {
                    (this.baseObject as ContentsOutlineSimObject).MarginSettingPixelWidth = value;
                }
                else
                {
                    (this.baseObject as ContentsOutlineObject).TempMarginSettingPixelWidth = value;
                }
            }
        }

        public int AutoMasking
        {
            get
            {
                if (this.baseObject is ContentsOutlineSimObject)
                {
                    return (this.baseObject as ContentsOutlineSimObject).AutoMasking;
                }
                else
                {
                    return (this.baseObject as ContentsOutlineObject).TempAutoMasking;
                }
            }
            set 
            {
                if (this.baseObject is ContentsOutlineSimObject)
                {
                    (this.baseObject as ContentsOutlineSimObject).AutoMasking = value;
                }
                else
                {
                    (this.baseObject as ContentsOutlineObject).TempAutoMasking = value;
                }
            }

        }

        /// <summary>
        /// The getter hands back the list reference that the chosen property returns. The setter
        /// replaces that property's value with the given list, which may be null.
        /// </summary>
        public List<IIAPoint> MarginSettings
        {
            get
            {
                if (this.baseObject is ContentsOutlineSimObject)
                {
                    return (this.baseObject as ContentsOutlineSimObject).MarginSettings;
                }
                else
                {
                    return (this.baseObject as ContentsOutlineObject).TempMarginSettings;
                }
            }
            set
            {
                if (this.baseObject is ContentsOutlineSimObject)
                {
                    (this.baseObject as ContentsOutlineSimObject).MarginSettings = value;
                }
                else
                {
                    (this.baseObject as ContentsOutlineObject).TempMarginSettings = value;
                }
            }
        }

        /// <summary>
        /// Each call replaces the wrapped object, so the same instance can be pointed at another
        /// object. Values written before the switch stay on the previous object. If the lookup
        /// returns null, later property access throws as described for the field.
        /// </summary>
        public void SetObjectID(string objectId)
        {
            this.baseObject = MasterDataManager.Default.GetObject(objectId);
        }

        /// <summary>
        /// This follows the same dispatch as the properties, but there is no Temp variant: both
        /// branches read ContentsOutlineTypes.
        /// </summary>
        public ContentsOutlineTypes GetContentsOutlineTypes() 
        {
            if (this.baseObject is ContentsOutlineSimObject)
            {
                return (this.baseObject as ContentsOutlineSimObject).ContentsOutlineTypes;
            }
            else
            {
                return (this.baseObject as ContentsOutlineObject).ContentsOutlineTypes;
            }
        }


        /// <summary>
        /// Returns true only when the wrapped object is a ContentsOutlineSimObject. It returns
        /// false for a ContentsOutlineObject, for any other type and for null, so it does not prove
        /// that a ContentsOutlineObject is loaded.
        /// </summary>
        public bool IsSim3D() 
        {
            bool isSim3D = false;
            if (this.baseObject is ContentsOutlineSimObject)
            {
                isSim3D = true;
            }
            else
            {
                isSim3D = false;
            }
            return isSim3D;
        }
    }
}
