/*
 * Turns stored request references of the form "Task: ids" into StoredRequest entries, then links a
 * license to a stored request that names its fulfillment id. ProcessStoreRequestResult appends
 * parsed entries to a collection owned by the caller. MapFulfillmentIdsWithStoredRequest copies a
 * matching entry's task, reference, update id and sibling ids onto the license.
 */
using System;
using System.ComponentModel;

namespace JaldeMex.LicenseManager.Utility
{
    internal static class BrickHelper
    {
        internal static void ProcessStoreRequestResult(System.Collections.ObjectModel.Collection<StoredRequest> storedList, ActBrickDotNetWrapper.CTStoredRequestInfo storedRequest)
        {
            StoredRequest currentTask = new StoredRequest();
            currentTask.Task = UtilityTask.None;
            // For example, "Return: A1,B2" splits into "Return" and "A1,B2". A reference without
            // ": " yields one part, so nothing is added.
            var taskFromRef = storedRequest.RequestReference.Split(new string[] { ": " }, StringSplitOptions.RemoveEmptyEntries);
            if (taskFromRef.Length > 1)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(currentTask.Task);
                if (converter != null)
                {
                    currentTask.Task = (UtilityTask)converter.ConvertFromString(taskFromRef[0]);
                }
                currentTask.Reference = storedRequest.RequestReference;
                // Only Return and Update tasks are added to the list; other tasks are parsed but
                // discarded.
                if (currentTask.Task == UtilityTask.Return)
                {
                    // Return ids may be separated by commas, semicolons or spaces.
                    var splitString = taskFromRef[1].Split(new string[] { ",", ";", " " }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var str in splitString) currentTask.FulfillmentIds.Add(str);
                    storedList.Add(currentTask);
                }
                else if (currentTask.Task == UtilityTask.Update)
                {
                    var splitString = taskFromRef[1].Split(new string[] { ";", " " }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var str in splitString)
                    {
                        string[] idSplit = null;
                        idSplit = str.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);
                        // Only pairs with exactly two parts are kept, so FulfillmentIds and
                        // UpdateIds stay aligned by index. For example, "F1,U1;F2,U2" gives F1 and
                        // F2 with U1 and U2.
                        if (idSplit.GetUpperBound(0) == 1)
                        {
                            currentTask.FulfillmentIds.Add(idSplit[0]);
                            currentTask.UpdateIds.Add(idSplit[1]);
                        }
                    }
                    storedList.Add(currentTask);
                }
            }
        }

        internal static void MapFulfillmentIdsWithStoredRequest(LicenseData license, StoredRequest request)
        {
            int index = 0;
            foreach (var id in request.FulfillmentIds)
            {
                if (id.Equals(license.FulfillmentId, StringComparison.Ordinal))
                {
                    license.StoredTask = request.Task;
                    license.StoredReference = request.Reference;
                    if (request.Task == UtilityTask.Update)
                    {
                        // IndexOf finds the first equal id, so with duplicates the first pair's
                        // update id is used.
                        index = request.FulfillmentIds.IndexOf(id);
                        license.UpdateId = request.UpdateIds[index];
                    }
                    // The license records every other id in the same request as a member.
                    foreach (var member in request.FulfillmentIds)
                    {
                        if (!member.Equals(license.FulfillmentId, StringComparison.Ordinal))
                        {
                            license.RequestMembers.Add(member);
                        }
                    }
                    // Stopping at the first match keeps RequestMembers from being filled twice.
                    return;
                }
            }
        }
    }
}
