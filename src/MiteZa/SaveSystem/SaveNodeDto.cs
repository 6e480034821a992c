/*
 * String-based copy of a SaveNode for serialization. Dates are kept in round-trip "O" form, the
 * version as "v.major.minor" and the mode as its enum name; these are the forms SaveNode's DTO
 * constructor parses back. A field added to one class needs matching code in both constructors.
 */
using System;
using System.Globalization;

namespace MiteZa.SaveSystem
{
    [Serializable]
    public class SaveNodeDto
    {
        public SaveNodeDto(SaveNode argSaveNode)
        {
            id = argSaveNode.id;
            parentId = argSaveNode.parentId;
            fileName = argSaveNode.fileName;
            day = argSaveNode.day;
            createTime = argSaveNode.createTime.ToString("O", CultureInfo.InvariantCulture);
            updateTime = argSaveNode.updateTime.ToString("O", CultureInfo.InvariantCulture);
            version = argSaveNode.version.ToString();
            mode = argSaveNode.gameMode.ToString();

            money = argSaveNode.money;
            doctorName = argSaveNode.doctorName;
        }
        
        public int id;
        public string fileName;
        public int day;
        public string version;
        public string createTime;
        public string updateTime;
        public string mode;
        public string  doctorName;

        public int parentId = -1;

        public int money = -1;

    }
}
