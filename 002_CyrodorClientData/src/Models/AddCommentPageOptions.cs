/*
 * Carries the id of the work order a comment page is for.
 */
namespace Cyrodor.Client.Data.Models;
public record AddCommentPageOptions(int WorkOrderId);
