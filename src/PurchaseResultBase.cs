/*
 * Holds a store transaction's outcome, product, order id, signature and receipt JSON. Setters are
 * protected, and subclasses define cloning and the XML format.
 */
using System.Xml;

public abstract class PurchaseResultBase
{
    public enum PurchaseResultType
    {
        Complete,
        Cancelled,
        Failed,
        Invalid
    }

    public string OrderId { get; protected set; }
    public string Signature { get; protected set; }
    public string OriginalJSON { get; protected set; }
    public PurchaseResultType PurchaseResult { get; protected set; }
    public UniversalLib.ProductType ProductType { get; protected set; }

    public abstract PurchaseResultBase Clone();
    public abstract XmlNode Serialize(XmlDocument document);
    public abstract bool Deserialize(XmlNode element);
}
