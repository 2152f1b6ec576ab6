/*
 * Links attribute sets to objects by id and runtime type name. Each AttributeAssociationData pairs
 * an id and a type with its own ObjectAttributesDataArray. AttributeAssociationDataArray keeps
 * these pairs in the public aads array and finds the pair for an object by scanning aads with
 * Compare. It can also append a new pair on request and return that pair's attribute array for the
 * caller to fill.
 */
using System.Collections.Generic;

public class AttributeAssociationData
{
    public string id;
    public string type;
    public ObjectAttributesDataArray oada = new ObjectAttributesDataArray();
    public AttributeAssociationData()
    {
    }
    /// <summary>
    /// Only ObjectData with an equal id can match. A null or empty type accepts any runtime type;
    /// otherwise the type names must match exactly. A null type is fixed to the first matched type
    /// name, so later matches need that same type.
    /// </summary>
    public bool Compare(object obj)
    {
        if (obj is ObjectData)
        {
            ObjectData od = (ObjectData)obj;
            if (id == od.id&&(type == null||type==string.Empty||type == obj.GetType().Name))
            {
                if (type == null)
                {
                    //兼容代码
                    type = obj.GetType().Name;                   
                }
                return true;
            }
        }
        return false;
    }
}

public class AttributeAssociationDataArray
{
    public AttributeAssociationData[] aads = new AttributeAssociationData[] { };
    List<AttributeAssociationData> list = new List<AttributeAssociationData>();
    List<AttributeAssociationData> internalList= new List<AttributeAssociationData>();
    public AttributeAssociationDataArray()
    {        
    }
    public ObjectAttributesDataArray AddInternalObjectAttributeDataArray(object obj)
    {
        AttributeAssociationData aad = new AttributeAssociationData();
        if (obj is ObjectData)
        {
            aad.id = ((ObjectData)obj).id;
        }
        aad.type = obj.GetType().Name;
        internalList.Add(aad);
        return aad.oada;
    }
    /// <summary>
    /// Rebuilds aads as a new array one entry longer, with no duplicate check. Adding the same
    /// object twice leaves two entries, and lookups return the first.
    /// </summary>
    public ObjectAttributesDataArray AddObjectAttributeDataArray(object obj)
    {
        AttributeAssociationData aad = new AttributeAssociationData();
        list.Clear();
        for (int i = 0; i < aads.Length; i++)
        {
            list.Add(aads[i]);
        }
        list.Add(aad);
        if (obj is ObjectData)
        {
            aad.id = ((ObjectData)obj).id;
        }
        aad.type = obj.GetType().Name;
        aads = list.ToArray();
        return aad.oada;
    }
    public bool Contains(object obj)
    {
        for (int i = 0; i < aads.Length; i++)
        {
            if (aads[i].Compare(obj))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first matching entry's attributes; with no match it returns null unless
    /// autoCreate appends a new entry.
    /// </summary>
    public ObjectAttributesDataArray GetObjectAttributeDataArray(object obj,bool autoCreate=false)
    {
        for (int i = 0; i < aads.Length; i++)
        {
            if (aads[i].Compare(obj))
            {
                return aads[i].oada;
            }
        }
        if (autoCreate)
        {
            return AddObjectAttributeDataArray(obj);
        }
        return null;
    }
}
