/*
 * Store purchase result that can be cloned and round-tripped through XML for BillingLogger. Only
 * the product type, order id and signature survive saving, so loaded instances have no receipt
 * JSON and keep the default result value.
 */
using UnityEngine;
using System.Xml;
using System;
using UniversalLib;

public class PurchaseResult : PurchaseResultBase
{
    public PurchaseResult()
    {}

    /// <summary>
    /// The argument order is orderId, then signature, then json. Passing log as false suppresses
    /// the debug line for copies and failures.
    /// </summary>
    public PurchaseResult(PurchaseResultType purchaseResult, ProductType productType, string orderId,
                          string signature, string json, bool log = true)
    {
        if (log)
        {
            Debug.Log("OpenIABPurchaseResult :" + productType + " orderId = " + orderId);
        }
        PurchaseResult = purchaseResult;
        ProductType = productType;
        OrderId = orderId;
        Signature = signature;
        OriginalJSON = json;
    }

    public override PurchaseResultBase Clone()
    {
        // Passes false for log so that cloning adds no debug output.
        var clone = new PurchaseResult(PurchaseResult, ProductType, OrderId, Signature, OriginalJSON, false);
        return clone;
    }

    public override XmlNode Serialize(XmlDocument document)
    {
        if (document == null)
            return null;

        XmlElement nodeElement = document.CreateElement("iOSPurchaseResult");
        XmlAttribute productTypeAttribute = document.CreateAttribute("ProductType");
        XmlAttribute orderIdAttribute = document.CreateAttribute("OrderId");
        XmlAttribute signatureAttribute = document.CreateAttribute("Signature");
        // Written empty, but Deserialize rejects any element that lacks it.
        XmlAttribute tokenAttribute = document.CreateAttribute("Token");

        productTypeAttribute.Value = ProductType.ToString();
        orderIdAttribute.Value = OrderId;
        signatureAttribute.Value = Signature;

        nodeElement.Attributes.Append(productTypeAttribute);
        nodeElement.Attributes.Append(orderIdAttribute);
        nodeElement.Attributes.Append(signatureAttribute);
        nodeElement.Attributes.Append(tokenAttribute);

        return nodeElement;
    }

    /// <summary>
    /// Fails on a wrong element name, on any of the four attributes missing, or on an unknown
    /// product name, which is parsed ignoring case. The purchase result and receipt JSON are not
    /// read.
    /// </summary>
    public override bool Deserialize(XmlNode element)
    {
        if (element == null || element.Name != "iOSPurchaseResult" || element.Attributes == null)
            return false;

        XmlAttribute productTypeAttribute = element.Attributes["ProductType"];
        XmlAttribute orderIdAttribute = element.Attributes["OrderId"];
        XmlAttribute signatureAttribute = element.Attributes["Signature"];
        XmlAttribute tokenAttribute = element.Attributes["Token"];

        if (productTypeAttribute == null || orderIdAttribute == null || signatureAttribute == null || tokenAttribute == null)
            return false;

        try
        {
            ProductType = (ProductType) Enum.Parse(typeof (ProductType), productTypeAttribute.Value, true);
        }
        catch (Exception)
        {
            return false;
        }
        
        OrderId = orderIdAttribute.Value;
        Signature = signatureAttribute.Value;
        
        return true;
    }

    public static PurchaseResult GetFailed(ProductType type)
    {
        return new PurchaseResult(PurchaseResultType.Failed, type, null, null, null, false);
    }

    /// <summary>
    /// Derived only from OrderId, which is what makes BillingLogger's dictionaries treat equal
    /// order ids as one entry.
    /// </summary>
    public override int GetHashCode()
    {
        return OrderId.GetHashCode();
    }
}
