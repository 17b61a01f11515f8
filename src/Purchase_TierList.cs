/*
 * Loads a per-store table of prices keyed by currency and tier, and answers price lookups as
 * strings. readTierXML must run before getPrice; until then getPrice returns "0".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class Purchase_TierList {
    #region Purchase TierList XML
    /// <summary>
    /// The outer key is the currency element name, the inner key is the tier element name, and the
    /// value is the element text.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> tierList;    

    private static readonly string tierLocation_iOS = "Resource/AppData/Other/DescriptionTier_iOS.xml";
    private static readonly string tierLocation_GooglePlay = "Resource/AppData/Other/DescriptionTier_GooglePlay.xml";
    private static readonly string tierLocation_Samsung = "Resource/AppData/Other/DescriptionTier_Samsung.xml";

    #region load XML
    public static void readTierXML()
    {
        tierList = new Dictionary<string, Dictionary<string, string>>();

        // The iOS file is used for any device type other than Google Play or Samsung.
        string tierLocation = tierLocation_iOS;
        if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay)
        {
            tierLocation = tierLocation_GooglePlay;
        }
        else if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung)
        {
            tierLocation = tierLocation_Samsung;
        }

        string path = FileManager.AddAppStoragePath(tierLocation);
        string xmlText = FileManager.currentManager.loadTextFileFromPath(path);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xmlText);
        // Each child of the root Tier element is a currency, and its children are tier entries. A
        // repeated name at either level makes Dictionary.Add throw.
        XmlNodeList xmlNodeList = xmlDoc.SelectSingleNode("Tier").ChildNodes;

        foreach (XmlElement currencyNode in xmlNodeList)
        {
            Dictionary<string, string> subList = new Dictionary<string, string>();
            foreach (XmlElement tierNode in currencyNode.ChildNodes)
            {
                subList.Add(tierNode.Name, tierNode.InnerText);
            }

            tierList.Add(currencyNode.Name, subList);
        }
    }
    #endregion

    #region get price method
    public static string getPrice(string currency, string tier)
    {
        string price = "0";
        if (tierList != null)
        {
            // Callers pass the bare tier, while stored keys carry a "t" prefix, so tier "3" with
            // "HKD" reads tierList["HKD"]["t3"]. A missing currency or tier yields "0", which
            // callers parse as a zero price.
            tier = "t" + tier;
            if (tierList.ContainsKey(currency))
            {
                Dictionary<string, string> subList = tierList[currency];
                if (subList.ContainsKey(tier))
                {
                    price = subList[tier];
                }
            }
        }

        return price;
    }
    #endregion
    #endregion
}
