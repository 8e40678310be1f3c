/*
 * Defines event payloads for progress reporting: a step amount, two message lines with a progress
 * bar value, and a product to update, flagged as cheapest or not.
 */
using System;

namespace PriceParser.Parser;

public class ChangeProcentEventArgs(double steps) : EventArgs
{
    public readonly double Steps = steps;
}

public class ChangeProgressEventArgs : EventArgs
{
    /// <summary>
    /// These properties are settable, unlike the readonly fields of the other two payloads, so a
    /// handler can change them after construction.
    /// </summary>
    public string MessageTop { get; set; }
    public string MessageBottom { get; set; }
    public int ProgressBar { get; set; }

    public ChangeProgressEventArgs(string messageTop, string messageBottom, int progressBar)
    {
        MessageTop = messageTop;
        MessageBottom = messageBottom;
        ProgressBar = progressBar;
    }
}

public class UpdateProductEventArgs(Model.Product product, bool cheapestProduct) : EventArgs
{
    public readonly Model.Product ProductToUpdate = product;
    public readonly bool CheapestProduct = cheapestProduct;
}
