// Virtual projector models for the 3D simulation: model name : its parameter block in ModelData.js.
var _modelDataTblJa = {
    "VPJ-1000" : "VPJ1000",
    "VPJ-2000" : "VPJ2000"
};
var _modelDataTblEn = {
    "VPJ-1000" : "VPJ1000",
    "VPJ-2000" : "VPJ2000"
};
