/*
 * Tracks a client's onboarding step and feature group choices through OnBoardingDataAccess. It
 * also saves the home favorites picked during onboarding by handing them to FavoritesBusiness.
 */
using RalsaZo.DataAccess.General;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.General.Favorites;

namespace RalsaZo.Business.General
{
    public class OnBoardingBusiness
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public OnBoardingBusiness (InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public int OnBoardingGetCurrentStep()
        {
           return new OnBoardingDataAccess(installAttributes, logger).OnBoardingGetCurrentStep();
        }
        public void OnBoardingUpdateStep(int currentStep)
        {
            new OnBoardingDataAccess(installAttributes, logger).OnBoardingUpdateStep(currentStep);
        }
        /// <summary>
        /// Saves HomeFavorite1 through HomeFavorite4 in that order; each is inserted when its ID is
        /// 0 and updated otherwise. A null entry throws when its ID is read. The object returned is
        /// the argument itself, and the favorites returned by each save are dropped. Any IDs
        /// assigned on insert therefore show up only if the data access layer sets them on the
        /// passed objects.
        /// </summary>
        public UserFavorites OnBoardingSaveFavorites(UserFavorites userFavorites,int userID)
        {
            var favoriteBusiness = new FavoritesBusiness(installAttributes, logger);
            favoriteBusiness.UserFavoriteSave(userID, userFavorites.HomeFavorite1);
            favoriteBusiness.UserFavoriteSave(userID, userFavorites.HomeFavorite2);
            favoriteBusiness.UserFavoriteSave(userID, userFavorites.HomeFavorite3);
            favoriteBusiness.UserFavoriteSave(userID, userFavorites.HomeFavorite4);
            return userFavorites;
        }

        public void SaveFeatureGroupOption(FeatureGroupOption featureGroupList)
        {
            new OnBoardingDataAccess(installAttributes, logger).FeatureGroupInsert(featureGroupList);
        }

        public int FeatureGroupCheckExists()
        {
            return new OnBoardingDataAccess(installAttributes, logger).FeatureGroupCheckExists();
        }

    }
}
