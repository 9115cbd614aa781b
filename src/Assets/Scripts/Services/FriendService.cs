/*
 * Keeps local caches of friends, recommended users, and sent and received friend petitions in step
 * with the server, saving each API response into its DAO before calling the caller's callback.
 * UpdateData chains four requests in a fixed order: sent petitions, received petitions, the friend
 * list, then recommendations; only the last step records the refresh time and calls onSuccess. The
 * per-petition actions update the matching DAO from the entity the server returns, and several
 * treat a not-found error as already done by deleting the local copy. IsUpdated reads the refresh
 * time back and compares it with the current clock hour.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services
{
    public class FriendService
    {
        /// <summary>
        /// The DAOs are supplied by the constructor; the service reads and writes them but never
        /// creates them.
        /// </summary>
        UserFriendDao userFriendDao;
        UserRecommendFriendDao userRecommendFriendDao;
        UserFriendSentPetitionDao userFriendSentPetitionDao;
        UserFriendReceivedPetitionDao userFriendReceivedPetitionDao;

        public FriendService(UserFriendDao userFriendDao, UserRecommendFriendDao userRecommendFriendDao, UserFriendSentPetitionDao userFriendSentPetitionDao, UserFriendReceivedPetitionDao userFriendReceivedPetitionDao)
        {
            this.userFriendDao = userFriendDao;
            this.userRecommendFriendDao = userRecommendFriendDao;
            this.userFriendSentPetitionDao = userFriendSentPetitionDao;
            this.userFriendReceivedPetitionDao = userFriendReceivedPetitionDao;
        }

        /// <summary>
        /// Storage key under which MarkUpdate writes DateTime.Now and from which IsUpdated reads it
        /// back.
        /// </summary>
        private static readonly string FriendUpdatedKey = "FriendService.Updated";

        /// <summary>
        /// Fetches received petitions and saves the response list. The success path does not hide
        /// the load indicator; inside UpdateData the indicator is hidden later by the
        /// recommendation request. The failure path hides it first and then calls onFailure if
        /// given.
        /// </summary>
        public void UpdateRecievedPetition(Action onSuccess, Action onFailure = null, bool needIndicator = true)
        {
            if (needIndicator)
            {
                GlobalMenuManager.Instance.ShowLoadIndicator();
            }

            UserFriendReceivedPetitionListApiRequest req = new UserFriendReceivedPetitionListApiRequest();
            req.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserFriendReceivedPetition>>(
                (ApiRequest<ApiDataList<UserFriendReceivedPetition>> res) => {
                    ApiDataList<UserFriendReceivedPetition> data = res.GetApiResponse().Data;
                    userFriendReceivedPetitionDao.Save(data.entry);

                    onSuccess();
                },
                (ApiRequest<ApiDataList<UserFriendReceivedPetition>> res) => {
                    if (needIndicator)
                    {
                        GlobalMenuManager.Instance.HideLoadIndicator();
                    }

                    if (onFailure != null)
                    {
                        onFailure();
                    }
                    // The bool goes back to the request handler; the plain failure paths in this
                    // class return true, while the not-found paths that are treated as success
                    // return false.
                    return true;
                },
                null,
                null
            );
            req.Send();
        }

        /// <summary>
        /// All three requests are built up front but only the sent-petition request is sent here;
        /// each later one is sent from the previous success callback. Trace: sent petitions saved,
        /// then UpdateRecievedPetition saves received ones, then the friend list is saved, then
        /// recommendations are saved, MarkUpdate runs and onSuccess fires. A failure at any step
        /// stops the chain with one onFailure call.
        /// </summary>
        public void UpdateData(Action onSuccess, Action onFailure = null, bool needIndicator = true)
        {
            if (needIndicator)
            {
                GlobalMenuManager.Instance.ShowLoadIndicator();
            }

            UserRecommendFriendListApiRequest recommendFriendListApiRequest = new UserRecommendFriendListApiRequest();
            recommendFriendListApiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<SimpleUser>>(
                (ApiRequest<ApiDataList<SimpleUser>> res) => {
                    ApiDataList<SimpleUser> data = res.GetApiResponse().Data;
                    userRecommendFriendDao.Save(data.entry);
                    // MarkUpdate runs only after the last request succeeds, so a failure at any
                    // earlier step leaves the previous refresh time, and IsUpdated keeps its
                    // earlier answer.
                    MarkUpdate();
                    onSuccess();
                },
                (ApiRequest<ApiDataList<SimpleUser>> res) =>
                {
                    if (onFailure != null)
                    {
                        onFailure();
                    }
                    return true;
                },
                null,
                () =>
                {
                    // The recommendation request is the one step that hides the indicator through
                    // the fourth handler argument rather than in its failure lambda.
                    if (needIndicator)
                    {
                        GlobalMenuManager.Instance.HideLoadIndicator();
                    }
                }
            );

            UserFriendListApiRequest friendListApiRequest = new UserFriendListApiRequest();
            friendListApiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserFriend>>(
                (ApiRequest<ApiDataList<UserFriend>> res) =>
                {
                    ApiDataList<UserFriend> data = res.GetApiResponse().Data;
                    userFriendDao.Save(data.entry);
                    // The recommendation request is sent only after the friend list has been
                    // saved, keeping the chain strictly sequential.
                    recommendFriendListApiRequest.Send();
                },
                (ApiRequest<ApiDataList<UserFriend>> res) =>  {
                    if (needIndicator)
                    {
                        GlobalMenuManager.Instance.HideLoadIndicator();
                    }

                    if (onFailure != null)
                    {
                        onFailure();
                    }
                    return true;
                },
                null,
                null
            );

            UserFriendSentPetitionListApiRequest req = new UserFriendSentPetitionListApiRequest();
            req.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserFriendSentPetition>>(
                (ApiRequest<ApiDataList<UserFriendSentPetition>> res) =>
                {
                    ApiDataList<UserFriendSentPetition> data = res.GetApiResponse().Data;
                    userFriendSentPetitionDao.Save(data.entry);

                    // Reuses UpdateRecievedPetition with the same onFailure and needIndicator, so
                    // a failure there hides the indicator and reports once; its success continues
                    // the chain with the friend list.
                    UpdateRecievedPetition(() => {
                        friendListApiRequest.Send();
                    }, onFailure, needIndicator);
                },
                (ApiRequest<ApiDataList<UserFriendSentPetition>> res) =>
                {
                    if (needIndicator)
                    {
                        GlobalMenuManager.Instance.HideLoadIndicator();
                    }

                    if (onFailure != null)
                    {
                        onFailure();
                    }
                    return true;
                },
                null,
                null
            );
            req.Send();
        }

        /// <summary>
        /// On success the returned petition is added to the sent list and that user is removed from
        /// recommendations. On failure the server's error string goes to onFailure, and its bool is
        /// returned to the handler unchanged.
        /// </summary>
        public void SendPetition(long targetUserId, Action<UserFriendSentPetition> onSuccess, Func<string, bool> onFailure)
        {
            UserFriendPetitionSendApiRequest req = new UserFriendPetitionSendApiRequest(targetUserId);
            req.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendSentPetition>>(
                (ApiRequest<ApiDataSimple<UserFriendSentPetition>> res) => {
                    ApiDataSimple<UserFriendSentPetition> data = res.GetApiResponse().Data;
                    UserFriendSentPetition petition = data.entry;

                    userFriendSentPetitionDao.Add(petition);
                    // petition.user.id is the target user, so the same person stops appearing as a
                    // recommendation.
                    userRecommendFriendDao.DeleteByUserId(petition.user.id);

                    onSuccess(petition);
                },
                (ApiRequest<ApiDataSimple<UserFriendSentPetition>> res) => {
                    string err = res.GetApiResponse().Error;
                    return onFailure(err);
                },
                null
            );
            req.Send();
        }

        public void Cancel(UserFriendSentPetition petition, Action<UserFriendSentPetition> onSuccess)
        {
            // The server is addressed by the target user's id, while local deletion uses the
            // petition's own id.
            UserFriendPetitionCancelApiRequest req = new UserFriendPetitionCancelApiRequest(petition.user.id);
            req.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendSentPetition>>(
                (ApiRequest<ApiDataSimple<UserFriendSentPetition>> res) => {
                    ApiDataSimple<UserFriendSentPetition> data = res.GetApiResponse().Data;
                    UserFriendSentPetition petition2 = data.entry;

                    userFriendSentPetitionDao.DeleteById(petition2.id);
                    onSuccess(petition2);
                },
                (ApiRequest<ApiDataSimple<UserFriendSentPetition>> res) => {
                    string err = res.GetApiResponse().Error;
                    // A not-found error means the server no longer has the petition, so the local
                    // copy is deleted by the caller's petition id and onSuccess is called with
                    // that object, returning false. Any other error returns true and calls no
                    // callback.
                    if (err == UserFriendPetitionCancelApiRequest.ErrorCodePetitionNotFound)
                    {
                        userFriendSentPetitionDao.DeleteById(petition.id);
                        onSuccess(petition);
                        return false;
                    }
                    return true;
                },
                null
            );
            req.Send();
        }

        public void SendApplove(UserFriendReceivedPetition petition, Action<UserFriend> onSuccess, Func<string, bool> onFailure)
        {
            UserFriendPetitionApploveApiRequest req = new UserFriendPetitionApploveApiRequest(petition.user.id);
            req.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendPetitionApploveResult>>(
                (ApiRequest<ApiDataSimple<UserFriendPetitionApploveResult>> res) => {
                    ApiDataSimple<UserFriendPetitionApploveResult> data = res.GetApiResponse().Data;
                    UserFriendPetitionApploveResult result = data.entry;

                    // Approval moves the entry between caches: the received petition is removed by
                    // the id the server returns, and the new friend is added.
                    userFriendReceivedPetitionDao.DeleteById(result.approvedPetition.id);
                    userFriendDao.Add(result.friend);
                    onSuccess(result.friend);
                },
                (ApiRequest<ApiDataSimple<UserFriendPetitionApploveResult>> res) => {
                    string err = res.GetApiResponse().Error;
                    // Unlike Cancel and SendRefuse, a not-found error here removes the stale local
                    // petition but still goes to onFailure, whose result is returned.
                    if (err == UserFriendPetitionApploveApiRequest.ErrorCodePetitionNotFound)
                    {
                        userFriendReceivedPetitionDao.DeleteById(petition.id);
                    }
                    return onFailure(err);
                },
                null
            );
            req.Send();
        }

        public void SendRefuse(UserFriendReceivedPetition petition, Action<UserFriendReceivedPetition> onSuccess)
        {
            UserFriendPetitionRefuseApiRequest req = new UserFriendPetitionRefuseApiRequest(petition.user.id);
            req.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendReceivedPetition>>(
                (ApiRequest<ApiDataSimple<UserFriendReceivedPetition>> res) =>
                {
                    ApiDataSimple<UserFriendReceivedPetition> data = res.GetApiResponse().Data;
                    UserFriendReceivedPetition petition2 = data.entry;

                    userFriendReceivedPetitionDao.DeleteById(petition2.id);
                    onSuccess(petition2);
                },
                (ApiRequest<ApiDataSimple<UserFriendReceivedPetition>> res) => {
                    string err = res.GetApiResponse().Error;
                    // Same recovery as Cancel: a not-found petition is dropped locally and
                    // reported as refused through onSuccess with the caller's object.
                    if (err == UserFriendPetitionRefuseApiRequest.ErrorCodePetitionNotFound)
                    {
                        userFriendReceivedPetitionDao.DeleteById(petition.id);
                        onSuccess(petition);
                        return false;
                    }
                    return true;
                },
                null
            );
            req.Send();
        }

        public void SendRemove(UserFriend friend, Action<UserFriend> onSuccess)
        {
            UserFriendRemoveApiRequest req = new UserFriendRemoveApiRequest(friend.user.id);
            req.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriend>>(
                (ApiRequest<ApiDataSimple<UserFriend>> res) => {
                    ApiDataSimple<UserFriend> data = res.GetApiResponse().Data;
                    UserFriend removedFriend = data.entry;

                    // On success the id from the response is used; on the not-found path below,
                    // the caller's friend.id is used instead.
                    userFriendDao.DeleteById(removedFriend.id);
                    onSuccess(removedFriend);
                },
                (ApiRequest<ApiDataSimple<UserFriend>> res) => {
                    string err = res.GetApiResponse().Error;
                    if (err == UserFriendRemoveApiRequest.ErrorCodeFriendNotFound)
                    {
                        userFriendDao.DeleteById(friend.id);
                        onSuccess(friend);
                        return false;
                    }
                    return true;
                },
                null
            );
            req.Send();
        }

        /// <summary>
        /// Stores the local clock time, not a server time, so IsUpdated depends on the device
        /// clock.
        /// </summary>
        private void MarkUpdate()
        {
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(FriendUpdatedKey, DateTime.Now);
        }

        /// <summary>
        /// True only when a refresh time is stored and it falls on today's date within the current
        /// hour. Example: refreshed at 10:01 and checked at 10:58 gives true; refreshed at 10:59
        /// and checked at 11:00 gives false. With nothing stored it returns false.
        /// </summary>
        public bool IsUpdated()
        {
            Option<DateTime> lastUpdatedTimeOption = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<DateTime>(FriendUpdatedKey);
            if (lastUpdatedTimeOption.IsDefined())
            {
                DateTime lastUpdatedTime = lastUpdatedTimeOption.Get();
                if (lastUpdatedTime.Hour != DateTime.Now.Hour || lastUpdatedTime.Date != DateTime.Now.Date)
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
