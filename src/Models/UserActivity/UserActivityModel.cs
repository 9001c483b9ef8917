/*
 * Represents a user's activity as received in JSON, plus computed properties for views that are
 * not serialized: image transformations, who has answered, and the options matching the user's and
 * the partner's answers. The computed getters look up options by id in Activity.Options, comparing
 * against Answer.SelectedOption or SelectedOptions. Several getters write to the objects they
 * return, setting Selected flags or category option lists, so reading them changes the model.
 */
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Newtonsoft.Json;
using velvivan.Constants.Enums;
using velvivan.Models.Activities;

namespace velvivan.Models.UserActivity
{
    public class UserActivityModel
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("step_topic")] public int? StepTopic { get; set; }
        [JsonProperty("is_available")] public bool IsAvailable { get; set; }
        [JsonProperty("purchased")] public bool Purchased { get; set; }
        [JsonProperty("is_answered")] public bool IsAnswered { get; set; }
        [JsonProperty("skipped")] public bool Skipped { get; set; }
        [JsonProperty("couple_answer")] public bool? CoupleAnswer { get; set; }
        [JsonProperty("is_couple_answered")] public bool IsCoupleAnswered { get; set; }
        [JsonProperty("is_couple_skipped")] public bool IsCoupleSkipped { get; set; }
        [JsonProperty("answer")] public AnswerModel Answer { get; set; }
        [JsonProperty("activity")] public ActivityModel Activity { get; set; }
        [JsonProperty("couple_user_activity")] public CoupleUserActivityModel CoupleUserActivity { get; set; }
        [JsonProperty("show_history")] public bool ShowHistory { get; set; }
        
        /// <summary>
        /// Every instance starts with a circle transformation.
        /// </summary>
        private List<ITransformation> _transformations = new List<ITransformation> { new CircleTransformation() };

        [JsonIgnore]
        public List<ITransformation> Transformations
        {
            get
            {
                // Available or answered activities keep the list as it is; all others get a
                // grayscale transformation appended.
                if (IsAvailable || IsAnswered)
                    return _transformations;

                _transformations?.Add(new GrayscaleTransformation());
                return _transformations;
            }
            set => _transformations = value;
        }
        
        [JsonIgnore]
        public UserTypesEnum WhatUserAnswered
        {
            get
            {
                // Skipping counts as the user having answered.
                var isUserAnswered = IsAnswered || Skipped;
                // A null CoupleAnswer counts as not answered.
                var isCoupleAnswer = CoupleAnswer != null && CoupleAnswer.Value;
                if (!isUserAnswered && !isCoupleAnswer) return UserTypesEnum.None;
                if (isUserAnswered && isCoupleAnswer) return UserTypesEnum.All;
                // For example, a user who skipped with CoupleAnswer false gives User, and a user
                // who has not answered with CoupleAnswer true gives Couple.
                return !isUserAnswered ? UserTypesEnum.Couple : UserTypesEnum.User;
            }
        }

        [JsonIgnore] 
        public string IconUserAnswer { get; set; }
        [JsonIgnore] 
        public string PlaceholderIconUserAnswer { get; set; }
        
        [JsonIgnore]
        public string OptionText
        {
            get
            {
                // The result is also null when no option id matches the selected option.
                if(Answer == null || Activity == null) return null;
                
                // Find the option object that matches the option answer
                var option =  Activity?.Options?.Find(x => x.Id == Answer.SelectedOption);
                
                // This returns the matched option's OptionAnswer, not its OptionText.
                return option?.OptionAnswer;
            }
        }

        [JsonIgnore]
        public OptionsModel OptionObject
        {
            get
            {
                if(Answer == null || Activity == null) return null;
                
                // Find the option object that matches the option answer
                return Activity?.Options?.Find(x => x.Id == Answer.SelectedOption);
            }
        }

        [JsonIgnore]
        public OptionsModel CoupleOptionObject
        {
            get
            {
                // Find the option object that matches the option answer
                return CoupleUserActivity?.Activity?.Options?.Find(
                    x => x.Id == CoupleUserActivity.Answer?.SelectedOption);
            }
        }
        
        [JsonIgnore]
        public OptionsModel OptionCouple
        {
            get
            {
                if(CoupleUserActivity == null) return null;
                
                // Find the option object that matches the option answer
                var option = CoupleUserActivity.Activity?.Options?.Find(
                    x => x.Id == CoupleUserActivity.Answer?.SelectedOption);

                // Reading this property flags the partner's chosen option as Selected on the
                // option object itself.
                if (option != null)
                {
                    // We change to true this attribute for show a custom icon
                    option.Selected = true;
                }
                
                return option;
            }
        }

        [JsonIgnore]
        public List<OptionsCategories> OptionsCategoriesMapping
        {
            get
            {
                if (Activity?.OptionsCategories == null) return null;
                
                foreach (var optionsCategory in Activity.OptionsCategories)
                {
                    // Each category's Options is overwritten with the activity options whose
                    // OptionCategory equals the category id; if Activity.Options is null, every
                    // category gets null.
                    optionsCategory.Options = Activity.Options?.FindAll(
                        x => x.OptionCategory == optionsCategory.Id );
                }

                // The same category objects that were changed are returned, not copies.
                return Activity.OptionsCategories;
            }
        }
        
        [JsonIgnore]
        public List<OptionsCategories> OptionsCategoriesAnswerMapping { 
            get
            {
                // Reading OptionsCategoriesMapping here also runs the mapping again.
                if (Activity == null || OptionsCategoriesMapping == null || Answer?.SelectedOptions == null)
                    return null;

                var result = new List<OptionsCategories> { };
                
                foreach (var optionsCategory in OptionsCategoriesMapping)
                {
                    if(optionsCategory.Options == null) continue;
                    
                    // Ids are compared through GetValueOrDefault, so an option with a null id
                    // matches only if 0 is among the selected options.
                    var options = new List<OptionsModel>(
                        optionsCategory.Options.Where(x => Answer.SelectedOptions.Contains(x.Id.GetValueOrDefault())));

                    // Categories with none of the answered options are left out, so the result
                    // holds only the categories the user picked from, each with a new list.
                    if (options.Count == 0) continue;

                    result.Add(new OptionsCategories { Id = optionsCategory.Id, Name = optionsCategory.Name, Options = options});

                }

                return result;
            }
        }
    }
}
