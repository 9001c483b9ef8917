/*
 * Sends one notification to the server by copying a NotificationModel into a dictionary and
 * posting it to the send-notification endpoint. A zero recipient id stops the call before any
 * request is made. Every failure becomes a false return: bad-request errors are only logged, while
 * other exceptions are also reported to App Center Crashes. Callers get true only when the post
 * completed without throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

 namespace velvivan.Models.Notification;

 public class NotificationCacheController: INotificationSource
 {
     public async Task<bool> SendNotificationAsync(NotificationModel notificationModel)
     {
         try
         {
             // The id is a non-nullable int, so 0 is the value treated as unset here.
             if (notificationModel.UserIdToSendNotification == 0)
             {
                 LocalEnv.Instance.Log.Error($"UserIdToSendNotification is null or empty in NotificationCacheController.SendNotificationAsync '{notificationModel.Code}'");
                 return false;
             }
             
             // Keys repeat the JSON names declared on NotificationModel, and optional fields that
             // are null are sent as entries with null values.
             var json = new Dictionary<string, object>
             {
                 { "code", notificationModel.Code },
                 { "user_id_to_send_notification", notificationModel.UserIdToSendNotification },
                 { "user_map", notificationModel.UserMap },
                 { "user_activity", notificationModel.UserActivity },
                 { "instance_id", notificationModel.InstanceId },
                 { "couple_instance_id", notificationModel.CoupleInstanceId },
                 { "image", notificationModel.Image },
                 { "color", notificationModel.Color },
                 { "url", notificationModel.Url },
             };
            
             await RestUtils.SimplePost(RestApi.CreateClient(UrlConstants.API_URL), UrlConstants.SEND_NOTIFICATION,
                 json, null, false);
             
             return true;
         }
         catch (RestUtils.BadRequestException ex)
         {
             LocalEnv.Instance.Log.Error($"BadRequestException in NotificationCacheController.SendNotificationAsync: {ex.Message}");
             return false;
         }
         catch (Exception ex)
         {
             Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
             LocalEnv.Instance.Log.Error($"Exception in NotificationCacheController.SendNotificationAsync: {ex.Message}");
             return false;
         }
     }
 }
