/*
 * Settings record kept in public fields, with a field-by-field copy.
 */
using System;

namespace DRAREREX.videosrv_e
{
    public class XmlSettings : ICloneable
    {
        public string fileNameXml;
        public string objectId;
        public string titles;
        public int length;
        public int cam;
        public int onlyWithTitles;
        public int downloadSpeed;
        public DateTime dtBegin;
        public DateTime dtEnd;
        public DateTime dtExec;

        public Object Clone()
        {
            // Every field is copied into a new instance; strings are shared but immutable and the
            // rest are values, so changing the clone leaves the source intact. A new field must be
            // added here too, or clones keep its default.
            var clone = new XmlSettings
                            {
                                fileNameXml     = fileNameXml,
                                objectId        = objectId,
                                titles          = titles,
                                length          = length,
                                cam             = cam,
                                onlyWithTitles  = onlyWithTitles,
                                downloadSpeed   = downloadSpeed,
                                dtBegin         = dtBegin,
                                dtEnd           = dtEnd,
                                dtExec          = dtExec
                            };
            return clone;
        }
    }
}
